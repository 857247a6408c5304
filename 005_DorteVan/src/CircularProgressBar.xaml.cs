/*
 * Drives a storyboard resource for a progress indicator. The constructor fetches it once,
 * visibility changes start or remove it, and unloading removes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DorteVan
{
    public partial class CircularProgressBar : UserControl
    {

        private Storyboard myStoryboard;

        public CircularProgressBar()
        {
            InitializeComponent();

            // This has to run after InitializeComponent, because the resource is defined in the
            // XAML. FindResource throws if the key is not found.
            this.myStoryboard = (Storyboard)this.FindResource("storyboard");
        }


        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_IsVisibleChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Collapsed || this.Visibility == Visibility.Hidden)
            {
                myStoryboard.Remove(this);
            }
            else if (this.Visibility == Visibility.Visible)
            {
                // Passing true makes the storyboard controllable, which lets the later Remove
                // calls stop it on this control.
                myStoryboard.Begin(this, true);
            }
        }

        private void UserControl_Unloaded_1(object sender, RoutedEventArgs e)
        {
            myStoryboard.Remove(this);
        }
    }
}
