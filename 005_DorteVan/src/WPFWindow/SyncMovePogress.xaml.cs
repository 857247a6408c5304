/*
 * Shows a file-move progress window whose bar maximum is fixed at construction and whose labels
 * are refreshed by callers through SetText. Its Closing handler cancels every close request.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Hardcodet.Wpf.TaskbarNotification;
using SeldaTra;


namespace DorteVan.WPFWindow
{
    /// <summary>
    /// initiates a new instance of progress window
    /// </summary>
    public partial class SyncMovePogress : Window
    {
        public SyncMovePogress(int MaXValue)
        {
            InitializeComponent();
            this.Closing += new CancelEventHandler(SyncCleanProssingWindow_Closing);
            prgBarStatus1.Maximum = MaXValue;
        }

        private void SyncCleanProssingWindow_Closing(object sender, CancelEventArgs e)
        {
            // This cancels every close, including Close called from code.
            e.Cancel = true;
        }

        public void SetText(string currentcount, bool Isdeleting = false)
        {
            try
            {
                if (Isdeleting == false)
                {
                    // The percentage comes from the bar's Value, not from currentcount, which is
                    // only displayed. For example, Value 25 with Maximum 200 gives 12.
                    int progresspercent = (int)((prgBarStatus1.Value / prgBarStatus1.Maximum) * 100);
                    lblMovingcount.Content = "Moving FenroDorSync (" + currentcount + " / " + prgBarStatus1.Maximum + " files)";
                    lblPercent.Content = progresspercent + "%";
                }
                else
                {
                    lblMovingcount.Content = "Cleaning Source folder,Please wait...";
                }
            }
            catch (Exception ex)
            {
                // Any error while updating the labels is logged and not rethrown.
                SeldaTra.Helper.WriteToLogFile("StartChangeSyncConfigurePath SetText " + ex.Message, LoggingLevel.CriticalError, null, true);
            }
        }
    }

}
