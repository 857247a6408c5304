using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_BreadcrumbActiveLink.xaml
    /// </summary>
    public partial class UC_BreadcrumbActiveLink : UserControl
    {
        /// <summary>
        /// Hover handlers are wired in XAML but currently leave the link unchanged.
        /// </summary>
        public UC_BreadcrumbActiveLink()
        {
            InitializeComponent();
        }

        // Method of Trigger on mouse Enter Event
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        // Method of Trigger on mouse Leave Event
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
        }


    }
}
