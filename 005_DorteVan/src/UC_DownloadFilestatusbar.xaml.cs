/*
 * Hosts one download's status bar and passes its activity to the owner through two events: the
 * close image raises CustomImageClicked, and progress from the public BackgroundWorker is
 * forwarded as CustomBackgroundProgressChnged. Before forwarding, the latest progress is saved in
 * public fields so the owner can read it from the sender. The two menu handlers read the finished
 * file's path from btntxtStatus.Tag and do nothing while that Tag is null.
 */
using SeldaTra;
using Polenter.Serialization;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using static DorteVan.UC_FileuploadStatusbar;
using Newtonsoft.Json;
using System.Windows.Controls.Primitives;

namespace DorteVan
{
    public partial class UC_DownloadFilestatusbar : UserControl
    {
        private MainFrame mobjMainFrameControl;
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        public event CustomImageClickedHandler CustomImageClicked;
        /// <summary>
        /// Nested in this class, so it is the type behind CustomImageClicked here, not the one with
        /// the same name from the statically imported upload bar.
        /// </summary>
        public delegate void CustomImageClickedHandler(object sender, EventArgs e);

        public event CustomProgressbarClickedHandler CustomBackgroundProgressChnged;
        public delegate void CustomProgressbarClickedHandler(object sender, ProgressChangedEventArgs e);

        public string FilePath = string.Empty;
        public string IsSuccessed = "waiting";
        /// <summary>
        /// Set by the field initializer, so it holds the moment the control was built unless the
        /// owner resets it.
        /// </summary>
        public DateTime m_operationStart = DateTime.Now;
        public DownloadFilesorFolderList DownloadList;
        public BackgroundWorker mobjBackgroundWorker = new BackgroundWorker();
        public long TotalFileSize;
        public long[] llngarrProgressdata;
        public int Progresspercentage;

        public Exception exc;

        public UC_DownloadFilestatusbar()
        {
            this.InitializeComponent();
            // ProgressChanged is the only worker event hooked here; whatever starts the worker
            // supplies its work and calls ReportProgress.
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mobjBackgroundWorker_ProgressChanged);
        }

        private void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The progress fields are updated only when a handler is attached.
            if (null != CustomBackgroundProgressChnged)
            {
                // The as cast gives null when UserState is not a long array.
                llngarrProgressdata = e.UserState as long[];
                Progresspercentage = e.ProgressPercentage;
                CustomBackgroundProgressChnged(this, e);
            }
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (null != this.CustomImageClicked)
            {
                this.CustomImageClicked(this, e);
            }
        }

        private void openfilemnu_Click(object sender, RoutedEventArgs e)
        {
            if (btntxtStatus.Tag != null)
            {
                Helper.StartProcess(btntxtStatus.Tag.ToString(), string.Empty, false, false);
            }
        }

        private void openfodermnu_Click(object sender, RoutedEventArgs e)
        {
            if (btntxtStatus.Tag != null)
            {
                string filepath=btntxtStatus.Tag.ToString();
                // Collapses doubled separators, so "C:\\a\\b.txt" becomes "C:\a\b.txt" before it
                // reaches Explorer.
                if (filepath.Contains(@"\\"))
                {
                    filepath=filepath.Replace(@"\\", @"\");
                }
                // Explorer's "/select," switch opens the containing folder with the file
                // highlighted; the quotes keep paths with spaces whole.
                string selectfile = "/select, \"" + filepath + "\"";
                System.Diagnostics.Process.Start("explorer.exe", selectfile);
            }
        }


    }
}
