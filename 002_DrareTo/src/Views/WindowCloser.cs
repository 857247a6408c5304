using System.Windows;

namespace DrareTo.Views
{
    /// <summary>
    /// Closes the window when its view model's CloseTrigger (bound to this property) turns true
    /// </summary>
    public static class WindowCloser
    {
        public static readonly DependencyProperty CloseTriggerProperty =
            DependencyProperty.RegisterAttached("CloseTrigger", typeof(bool), typeof(WindowCloser),
                new PropertyMetadata(false, OnCloseTriggerChanged));

        public static bool GetCloseTrigger(DependencyObject target)
        {
            return (bool)target.GetValue(CloseTriggerProperty);
        }

        public static void SetCloseTrigger(DependencyObject target, bool value)
        {
            target.SetValue(CloseTriggerProperty, value);
        }

        private static void OnCloseTriggerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window != null && (bool)e.NewValue)
                window.Close();
        }
    }
}
