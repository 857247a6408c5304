using System.Windows;

namespace DrareTo.Views
{
    /// <summary>
    /// Interaction logic for CreateNewDomain.xaml
    /// </summary>
    public partial class CreateNewDomain : Window
    {
        public CreateNewDomain()
        {
            InitializeComponent();
            WindowCloser.Attach(this);
        }
    }
}
