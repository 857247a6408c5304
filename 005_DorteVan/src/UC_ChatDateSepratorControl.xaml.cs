using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// The day line between the messages of two days ("Today", a weekday, "MMM d"). The actual
    /// date is kept for copying the chat.
    /// </summary>
    public partial class UC_ChatDateSepratorControl : UserControl
    {
        public UC_ChatDateSepratorControl()
        {
            InitializeComponent();
        }
    }
}
