/*
 * A footer with two links. One opens the local sync folder. The other opens the server's document
 * page when the user is logged in, or launches the client application otherwise. Hovering over a
 * link underlines the second child of its StackPanel, and leaving removes the underline. Errors
 * are logged.
 */
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_FileSyncFooter.xaml
    /// </summary>
    public partial class UC_FileSyncFooter : UserControl
    {
        private MainFrame mobjMainFrameControl;

        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }


        public UC_FileSyncFooter()
        {
            this.InitializeComponent();
        }

        private void FenroDorSyncFolder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the folder path held in Constants through Helper.StartProcess.
            Helper.StartProcess(Constants.FENRODORSYNCFOLDERPATH, string.Empty, false, false);
        }


        private void FenroDorSyncServer_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                StackPanel beginStoryBtn = sender as StackPanel;
                // Expects the sender to be a StackPanel whose second child is a TextBlock. Any
                // other layout throws, and the error is only logged.
                TextBlock txtblk = (TextBlock)beginStoryBtn.Children[1];
                txtblk.TextDecorations = TextDecorations.Underline;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs FenroDorSyncServer_MouseEnter :: " + ex.Message, LoggingLevel.Error);
            }
        }
        private void FenroDorSyncServer_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                StackPanel beginStoryBtn = sender as StackPanel;
                TextBlock txtblk = (TextBlock)beginStoryBtn.Children[1];
                txtblk.TextDecorations = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs FenroDorSyncServer_MouseLeave :: " + ex.Message, LoggingLevel.Error);
            }
        }
        private void FenroDorSyncServer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a loggedInState of 1 opens the web page. Any other value launches the
                // client instead.
                if (Constants.loggedInState == 1)
                {

                    string serverURL = this.MainFrameControl.CurrentSite.URL;
                    if (!serverURL.StartsWith("http"))
                    {
                        serverURL = "https://" + serverURL;
                    }
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = string.Format("{0}/user/document", serverURL)
                    };
                    // The page address is passed as the file name, and the process start opens it.
                    System.Diagnostics.Process.Start(startInfo);
                }
                else
                {
                    Helper.launchFenroDorClientApplication();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs FenroDorSyncServer_MouseLeftButtonUp :: " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
