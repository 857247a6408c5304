/*
 * Code-behind for the comment tab of the social dashboard; loads its XAML only.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeConnectUI;
using SeldaTra;
using OfficeConnectUI.MSOffice;

namespace OfficeConnectUI.UserControls
{
    public partial class SocialDashboardCommentTab : UserControl
    {
        public SocialDashboardCommentTab()
        {
            InitializeComponent();
        }
    }
   
   
}
