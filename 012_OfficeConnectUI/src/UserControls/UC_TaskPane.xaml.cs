/*
 * Code-behind for a task pane control that only loads its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Office = Microsoft.Office.Core;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_TaskPane.xaml
    /// </summary>
    public partial class UC_TaskPane : UserControl
    {
        public UC_TaskPane()
        {
            InitializeComponent();
        }
    }
}
