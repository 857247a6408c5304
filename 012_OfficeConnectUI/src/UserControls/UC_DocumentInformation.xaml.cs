using System.Windows.Controls;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// The "Document Information" section of the task pane; UC_Expander fills its fields.
    /// </summary>
    public partial class UC_DocumentInformation : UserControl
    {
        public UC_DocumentInformation()
        {
            InitializeComponent();
        }
    }
}
