/*
 * Code-behind for a user control; only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace OfficeConnectUI.UserControls
{
    public partial class AddNewContentItem : UserControl
    {
        public AddNewContentItem()
        {
            InitializeComponent();
        }
    }
  
}
