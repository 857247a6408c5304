/*
 * A wizard window that its view model can close through WindowCloser, which is attached just after
 * the XAML loads.
 */
using System.Windows;

namespace DrareTo.Views
{
    /// <summary>
    /// Interaction logic for AssociatedDomains.xaml
    /// </summary>
    public partial class AssociatedDomains : Window
    {
        public AssociatedDomains()
        {
            InitializeComponent();
            WindowCloser.Attach(this);
        }
    }
}
