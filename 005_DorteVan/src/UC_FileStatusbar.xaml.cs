/*
 * Shows one file's status, colours its border from the shared resource bundle when constructed,
 * and raises CustomImageClicked when its close image is clicked. FilePath and IsSuccessed are
 * public fields for the owner to set and read.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SeldaTra;

namespace DorteVan
{
    public partial class UC_FileStatusBar : UserControl
    {
        #region "Variables"
        private MainFrame mobjMainFrameControl;
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        public event CustomImageClickedHandler CustomImageClicked;
        public delegate void CustomImageClickedHandler(object sender, EventArgs e);

        public string FilePath = string.Empty;
        public string IsSuccessed = "waiting";
        #endregion

        #region "Constructor"
        public UC_FileStatusBar()
        {
            this.InitializeComponent();
            // Must run after InitializeComponent, because bgborder exists only once the XAML has
            // loaded.
            refreshResourceBundleUI();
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

		/// <summary>
		/// This field initializer runs before the constructor body, so the bundle is already set
		/// when refreshResourceBundleUI runs.
		/// </summary>
		public ResourceBundle resBundle = ResourceBundle.GetInstance();

		public void refreshResourceBundleUI()
		{
			// Takes the DefaultMSForegroundColor string from CommonResourceBundle, turns it into a
			// colour with Helper.returnBrushColor and wraps it in a new solid brush.
			this.bgborder.BorderBrush = new System.Windows.Media.SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
		}
	}
}
