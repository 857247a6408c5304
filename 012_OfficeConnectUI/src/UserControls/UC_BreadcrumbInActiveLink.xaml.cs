/*
 * Code-behind for a breadcrumb user control that does nothing beyond loading its XAML-defined
 * layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_BreadcrumbInActiveLink.xaml
    /// </summary>
    public partial class UC_BreadcrumbInActiveLink : UserControl
    {
        public UC_BreadcrumbInActiveLink()
        {
            InitializeComponent();
        }
    }
}
