using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorteVan
{
    /// <summary>
    /// The first row of a chat's message list: a click loads the ten messages before the oldest
    /// one shown.
    /// </summary>
    public partial class UC_ChatPreviousMessageControl : UserControl
    {
        private ChatScreen chatScreen;

        public UC_ChatPreviousMessageControl(ChatScreen chatScreen)
        {
            InitializeComponent();
            this.chatScreen = chatScreen;
        }

        public void SetVisible()
        {
            Visibility = Visibility.Visible;
        }

        public void SetCollapsed()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Scrolling to the top loads the older messages, as a click does, while the row shows.
        /// </summary>
        public void StartFetching()
        {
            if (chatScreen != null && Visibility == Visibility.Visible)
            {
                chatScreen.ViewChatHistory_Button_Click(gridPreviousMessages, null);
            }
        }

        private void gridPreviousMessages_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (chatScreen != null)
            {
                chatScreen.ViewChatHistory_Button_Click(gridPreviousMessages, e);
            }
        }
    }
}
