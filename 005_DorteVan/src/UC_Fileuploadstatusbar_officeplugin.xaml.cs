/*
 * User control code-behind with no behaviour of its own; its constructor just builds the content
 * declared in the XAML markup.
 */
using DorteVan.WPFWindow;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_Fileuploadstatusbar_officeplugin.xaml
    /// </summary>
    public partial class UC_Fileuploadstatusbar_officeplugin : UserControl
    {
        public UC_Fileuploadstatusbar_officeplugin()
        {
            InitializeComponent();
        }
    }
}
