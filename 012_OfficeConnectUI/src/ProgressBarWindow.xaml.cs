/*
 * Progress window that exposes its XAML controls so other code can update the file name, bar and
 * status text. Closing is guarded by IsCloseEnable, which Window_Closing checks. Code that closes
 * the window must set the flag to true first, as DownloadMergeDocument does.
 */
using SeldaTra;
using System.Windows;
using System.Windows.Controls;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for ProgressBarWindow.xaml
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        /// <summary>
        /// When false, every close is cancelled, including the one from the Cancel button and any
        /// made in code.
        /// </summary>
        public bool IsCloseEnable = true;

        public ProgressBarWindow()
        {
            InitializeComponent();
        }

        public ProgressBarWindow(bool IsCloseEnable)
        {
            InitializeComponent();
            this.IsCloseEnable = IsCloseEnable;
        }

        public TextBox ProgressBarFileName
        {
            get { return this.txtProgressBarFileName; }
        }

        public ProgressBar ProgressBar
        {
            get { return this.prgBarStatus; }
        }

        public Button BtnCancel
        {
            get { return this.btnCancel; }
        }

        public TextBox ProgressStatus
        {
            get { return this.txtProgressStatus; }
        }

        public string FileName
        {
            set { this.txtProgressBarFileName.Text = value; }
        }

        /// <summary>
        /// Only closes the window, and it is blocked while IsCloseEnable is false.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsCloseEnable)
            {
                e.Cancel = true;
            }
        }
    }
}
