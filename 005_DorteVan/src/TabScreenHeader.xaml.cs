/*
 * Shows a chat tab's title, tooltip and unread badge, and keeps the owning TabChatScreen so its
 * close grid can ask that screen to close the TabItem this header sits in.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace DorteVan
{
    /// <summary>
    /// The header of a chat tab: picture or initials, presence, title, unread count and close.
    /// </summary>
    public partial class TabScreenHeader : UserControl
    {
        private TabChatScreen tabChatScreen;

        public TabScreenHeader(TabChatScreen tabChatScreen)
        {
            InitializeComponent();
            this.tabChatScreen = tabChatScreen;
        }

        public string Title
        {
            get { return txtTitle.Text; }
            set
            {
                txtTitle.Text = value;
                ToolTip = value;
            }
        }

        public int UnreadCount
        {
            set
            {
                txtUnreadCount.Text = value.ToString();
                // Zero or a negative count hides the badge; 3 shows "3".
                txtUnreadCount.Visibility = value > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        private void gridClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closes only when this header is directly a TabItem's content and the screen is set;
            // otherwise the click just ends here.
            TabItem tab = Parent as TabItem;
            if (tab != null && tabChatScreen != null)
            {
                tabChatScreen.CloseTab(tab);
            }
            // Handled even without a close, so the click does not bubble on to the tab.
            e.Handled = true;
        }
    }
}
