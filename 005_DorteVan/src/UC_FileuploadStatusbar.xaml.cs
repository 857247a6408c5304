/*
 * Shows one upload's status and raises CustomImageClicked when its close image is clicked. The
 * owner keeps the upload's data in public fields: total size, start time, error text and the
 * resulting short URL and file ID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeldaTra;
using static DorteVan.UC_FileStatusBar;

namespace DorteVan
{
    public partial class UC_FileuploadStatusbar : UserControl
    {
        #region "Variables"
        private MainFrame mobjMainFrameControl;
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        public event CustomImageClickedHandler CustomImageClicked;
        /// <summary>
        /// Declared inside this class, so the event uses this delegate rather than the one imported
        /// from UC_FileStatusBar.
        /// </summary>
        public delegate void CustomImageClickedHandler(object sender, EventArgs e);

        public string FilePath = string.Empty;
        public string IsSuccessed = "waiting";
        /// <summary>
        /// Set when the control is built, unless the owner resets it.
        /// </summary>
        public DateTime m_operationStart = DateTime.Now;

        public long TotalFileSize;
        /// <summary>
        /// Unlike the download bar, this keeps the error as text, not as an Exception.
        /// </summary>
        public string exc;
        public string uploadShortURL;
        public string uploadFileID;
        #endregion

        #region "Constructor"
        public UC_FileuploadStatusbar()
        {
            this.InitializeComponent();
            
        }
        #endregion

        #region "Event Methods"

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (null != this.CustomImageClicked)
            {
                this.CustomImageClicked(this, e);
            }
        }


        #endregion
    }
}
