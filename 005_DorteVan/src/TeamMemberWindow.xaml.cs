using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// "View members" of a team: the member rows that MenuActions fills in.
    /// </summary>
    public partial class TeamMemberWindow : Window
    {
        public TeamMemberWindow()
        {
            InitializeComponent();
        }
    }
}
