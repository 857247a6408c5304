using System.Windows;

namespace DrareTo.Views
{
    /// <summary>
    /// Interaction logic for EmailSignUp.xaml
    /// </summary>
    public partial class EmailSignUp : Window
    {
        public EmailSignUp()
        {
            InitializeComponent();
            WindowCloser.Attach(this);
        }
    }
}
