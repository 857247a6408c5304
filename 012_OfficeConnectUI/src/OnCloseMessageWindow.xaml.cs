/*
 * Shows a prompt with three choices and records which button was pressed as a status string before
 * closing itself. A caller can set mstrMessage before the window loads to replace the prompt text.
 * After the window closes, the caller reads mstrStatus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Principal;


namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for OnCloseMessageWindow.xaml
    /// </summary>
    /// 
    public partial class OnCloseMessageWindow : System.Windows.Window
    {
        #region private variables/properties
        /// <summary>
        /// Set to "CANCEL", "Save" or "DontSave" by the buttons; it stays empty if the window is
        /// closed any other way, such as from the title bar.
        /// </summary>
        public string mstrStatus = string.Empty;
        public string mstrMessage = string.Empty;
        #endregion
        public OnCloseMessageWindow()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.mstrStatus = "CANCEL";
            this.Close();
        }

      
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.mstrStatus = "Save";
            this.Close();
        }

        private void btnDontSave_Click(object sender, RoutedEventArgs e)
        {
            this.mstrStatus = "DontSave";
            this.Close();
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            btnSave.Focus();//CONT-3144 : 06102014
        }

        private void txtErrorMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // An empty message leaves the text defined in the XAML in place.
            if (mstrMessage != string.Empty)
            {
                txtErrorMessage.Text = mstrMessage;
            }
        }

      
    }//class OnCloseMessageWindow
}//namespace
