/*
 * Code-behind for the coauthor name control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace OfficeConnectUI.UserControls
{
    public partial class CoauthorName : UserControl
    {
        public CoauthorName()
        {
            InitializeComponent();
        }
    }
}
