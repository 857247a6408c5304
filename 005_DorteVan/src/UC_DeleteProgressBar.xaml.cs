/*
 * Holds a MainFrame reference and colours the control's outer border from a resource bundle value
 * when constructed.
 */
using SeldaTra;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xaml;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_DeleteProgressBar.xaml
    /// </summary>
    public partial class UC_DeleteProgressBar : System.Windows.Controls.UserControl
    {
        /* Member data */
        private MainFrame mobjMainFrameControl;
        

        /* Public Properties */
        public MainFrame MainFrameControl
        {
            get
            {
                return mobjMainFrameControl;
            }
            set
            {
                mobjMainFrameControl = value;
            }
        }
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        public UC_DeleteProgressBar()
        {
            InitializeComponent();
            // Runs after InitializeComponent because bgborder exists only once the XAML has
            // loaded.
            refreshResourceBundleUI();
        }

        #region Event Handlers

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        public void refreshResourceBundleUI()
        {
            // Each call reads DefaultMSForegroundColor from CommonResourceBundle again and builds
            // a new brush, so calling it again picks up a changed value.
            bgborder.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }
        #endregion
    }
}
