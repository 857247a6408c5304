/*
 * A member list control: a menu button opens MemberListPopup, and when the pointer leaves the
 * popup it closes and LayoutRoot's style is restored. Disposal walks the list items and disposes
 * those that are IDisposable. Its popup border colour comes from the resource bundle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Data;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_TeamMemberList.xaml
    /// </summary>
    public partial class UC_TeamMemberList : UserControl, IDisposable
    {
        public MainFrame MainFrameControl { get; set; }
        public ChatScreen ChatScreenObject { get; set; }

        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        public UC_TeamMemberList()
        {
            InitializeComponent();
            refreshResourceBundleUI();
            // The list starts with no selected item.
            lbMemberList.SelectedIndex = -1;
        }

        private void MemberMenuButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MemberListPopup.IsOpen = true;
        }

        private void MemberListPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            MemberListPopup.IsOpen = false;
            // FindResource throws if "GridWithBackground" cannot be found in scope.
            LayoutRoot.Style = (Style)this.FindResource("GridWithBackground");
        }

        ~UC_TeamMemberList()
        {
            // CheckAccess is true only on the control's dispatcher thread. Finalizers run on the
            // finalizer thread, so this path normally skips Dispose.
            if (CheckAccess())
                Dispose();
        }

        public void Dispose()
        {
            if (lbMemberList != null)
            {
                IDisposable currentTask;
                // Items may be plain data objects or disposable controls; only the IDisposable
                // ones are disposed.
                foreach (Object tmpObject in lbMemberList.Items)
                {
                    if (tmpObject is IDisposable)
                    {
                        currentTask = tmpObject as IDisposable;
                        currentTask.Dispose();
                    }
                }
            }
        }

        public void refreshResourceBundleUI()
        {
            // The colour string stored under "DefaultMSForegroundColor" is converted by
            // Helper.returnBrushColor into a new brush.
            PopupBorder.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }
    }
}
