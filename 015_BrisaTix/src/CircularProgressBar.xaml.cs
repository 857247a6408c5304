/*
 * Code-behind for a spinner control that runs its "storyboard" resource only while the control is
 * visible, and removes it when hidden or unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BrisaTix
{
    /// <summary>
    /// Interaction logic for CircularProgressBar.xaml
    /// </summary>
    public partial class CircularProgressBar : UserControl
    {
        /// <summary>
        /// Looked up once in the constructor. FindResource throws rather than returning null when
        /// the key is missing.
        /// </summary>
        Storyboard myStoryboard;

        public CircularProgressBar()
        {
            InitializeComponent();
            myStoryboard = this.FindResource("storyboard") as Storyboard;
        }
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_IsVisibleChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == System.Windows.Visibility.Collapsed || this.Visibility == System.Windows.Visibility.Hidden)
            {
                myStoryboard.Remove(this);
            }
            else if (this.Visibility == System.Windows.Visibility.Visible)
            {
                // Begins with isControllable set to true, so that the later Remove(this) calls can
                // stop and clear the storyboard.
                myStoryboard.Begin(this, true);
            }
        }


        private void UserControl_Unloaded_1(object sender, RoutedEventArgs e)
        {
            myStoryboard.Remove(this);
        }

    }
}
