/*
 * Confirms a local save by showing the saved file's name and offering to open its folder in
 * Explorer.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for SaveLocalMessageScreen.xaml
    /// </summary>
    public partial class SaveLocalMessageScreen : Window
    {
        private String filePath;
        public SaveLocalMessageScreen(String filePath)
        {
            InitializeComponent();
            this.filePath = filePath;
        }

        private void OpenFolderButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The folder is everything before the last backslash, so filePath must contain one:
            // C:\Docs\a.docx opens C:\Docs.
            Process.Start("explorer.exe",this.filePath.Substring(0, filePath.LastIndexOf("\\")));
            this.Close();
        }

        private void CloseButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The name shown is the text after the last backslash, a.docx for the path above; a
            // path with no backslash is shown whole.
            SaveMessage.Text = "\"" + filePath.Substring(filePath.LastIndexOf("\\")+1) + "\" has been saved locally.";

        }
    }
}
