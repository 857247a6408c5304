/*
 * User control code-behind that builds its XAML markup, then stores the Intergrations instance
 * given to its constructor in a private field.
 */
using DorteVan.WPFWindow;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_Integrations.xaml
    /// </summary>
    public partial class UC_Integrations : UserControl
    {
        Intergrations intergrations;
        public UC_Integrations(Intergrations intergrations)
        {
            InitializeComponent();
            this.intergrations = intergrations;
        }
    }
}
