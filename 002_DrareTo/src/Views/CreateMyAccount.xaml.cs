using System.Windows;

namespace DrareTo.Views
{
    /// <summary>
    /// Interaction logic for CreateMyAccount.xaml
    /// </summary>
    public partial class CreateMyAccount : Window
    {
        public CreateMyAccount()
        {
            InitializeComponent();
            WindowCloser.Attach(this);
        }
    }
}
