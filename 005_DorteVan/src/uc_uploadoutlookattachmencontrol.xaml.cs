/*
 * Code-behind for an Outlook attachment upload control that only loads its XAML and exposes a
 * settable isMailItem flag.
 */
using System.Windows;
using System.Windows.Controls;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_UploadOutlookAttachmenControl.xaml
    /// </summary>
    public partial class UC_UploadOutlookAttachmenControl : UserControl
    {
        public bool isMailItem { get; set; }
        public UC_UploadOutlookAttachmenControl()
        {
            InitializeComponent();
        }
    }
}
