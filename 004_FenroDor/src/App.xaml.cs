using System.Windows;

namespace FenroDor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Startup work happens in MainWindow, which StartupUri opens.
        /// </summary>
        public App()
        {
        }
    }
}
