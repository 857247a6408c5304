/*
 * Forwards inbox list events to the InboxViewModel held in DataContext: picking a conversation
 * opens it, scrolling to the bottom asks for more messages, and the start button opens a chat with
 * no conversation. Each handler returns early when DataContext is not an InboxViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DorteVan.ViewModel;
using System.Windows.Input;
using System.Windows.Media;

namespace DorteVan.Views
{
    /// <summary>
    /// Interaction logic for uc_inbox.xaml
    /// </summary>
    public partial class UcInbox : UserControl
    {
        
        public UcInbox()
        {
            InitializeComponent();
        }

        private void InboxList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection is cleared right after, so the same item can be picked again; clearing
            // raises this event once more with no added items, which this guard then ignores.
            if (!(DataContext is InboxViewModel) || e == null || e.AddedItems.Count <= 0 ||
                !(e.AddedItems[0] is ConversationViewModel)) return;
            (sender as ListBox ?? InboxList).SelectedIndex = -1;
            InboxViewModel vm = DataContext as InboxViewModel;
            vm.OpenChatConversation((ConversationViewModel)e.AddedItems[0]);
        }

        private void InboxList_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (!(DataContext is InboxViewModel) || e == null || !(e.OriginalSource is ScrollViewer)) return;
            ScrollViewer scroller = e.OriginalSource as ScrollViewer;
            // Fires within one unit of the bottom, for example offset 499.5 of ScrollableHeight
            // 500, but never when no scroll bar is shown.
            if (scroller.ComputedVerticalScrollBarVisibility != Visibility.Collapsed && scroller.VerticalOffset >= scroller.ScrollableHeight - 1)
            {
                InboxViewModel vm = DataContext as InboxViewModel;
                vm.FetchNextMessages();
            }
        }

        private void BtnStartConversation_MouseEnter(object sender, MouseEventArgs e)
        {
            BtnStartConversation.Foreground = Brushes.White;
        }

        private void BtnStartConversation_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is InboxViewModel)) return;
            InboxViewModel vm = DataContext as InboxViewModel;
            vm.OpenChatConversation(null);
        }

        private void BtnStartConversation_OnMouseLeave(object sender, MouseEventArgs e)
        {
            BtnStartConversation.Foreground = Brushes.White;
        }
    }
}
