/*
 * Hosts the progress-bar markup; its constructor only loads the XAML through InitializeComponent,
 * with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_ProgressBar.xaml
    /// </summary>
    public partial class UC_ProgressBar : UserControl
    {
        public UC_ProgressBar()
        {
            InitializeComponent();
        }
    }
}
