/*
 * WPF user control whose constructor loads its XAML, then stores itself in imgCloseGrid's Tag.
 */
using System.Windows.Controls;

namespace DorteVan {
    /// <summary>
    /// Interaction logic for ComposeTeamControl.xaml
    /// </summary>
    public partial class ComposeTeamControl : UserControl {
        
        public ComposeTeamControl() {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the XAML-named imgCloseGrid field.
            imgCloseGrid.Tag = this;
        }
    }
}
