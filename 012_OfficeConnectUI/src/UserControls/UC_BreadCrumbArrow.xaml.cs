/*
 * Code-behind for the breadcrumb arrow; it only loads the layout defined in XAML through
 * InitializeComponent and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_BreadCrumbArrow.xaml
    /// </summary>
    public partial class UC_BreadCrumbArrow : UserControl
    {
        public UC_BreadCrumbArrow()
        {
            InitializeComponent();
        }
    }
}
