/*
 * User control whose only code loads its XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace OfficeConnectUI
{
    public partial class UC_ProgressBar : UserControl
    {
        public UC_ProgressBar()
        {
            InitializeComponent();
        }
    }
}
