/*
 * Code-behind for the name-with-permissions control; its only step is loading the XAML.
 */
using System.Windows.Controls;

namespace OfficeConnectUI.UserControls
{
    public partial class CoauthorNameWithPermissionList : UserControl
    {
        public CoauthorNameWithPermissionList()
        {
            InitializeComponent();
        }
    }
}
