using System.Windows;
using System.Windows.Controls;

namespace ProgressBar
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
