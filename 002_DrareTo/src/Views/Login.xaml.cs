using System.Windows;
using DrareTo.ViewModel;

namespace DrareTo.Views
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        public Login()
        {
            InitializeComponent();
            WindowCloser.Attach(this);
        }

        /// <summary>
        /// A PasswordBox can't be bound, so the typed password is handed to the view model here.
        /// </summary>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as LoginViewModel;
            if (viewModel != null)
                viewModel.Password = txtPassword.Password;
        }
    }
}
