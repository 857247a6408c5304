using System;
using System.Windows;

namespace SeldaTra
{
    /// <summary>
    /// Helpers for WPF elements.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// run the action now if the element is loaded, otherwise once it has loaded
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"></param>
        /// <param name="action"></param>
        public static void DoWhenLoaded<T>(this T element, Action<T> action)
            where T : FrameworkElement
        {
            if (element.IsLoaded)
            {
                action(element);
            }
            else
            {
                // The handler removes itself before running, so the action runs once, even though
                // Loaded can fire again when the element is re-added to the tree.
                RoutedEventHandler handler = null;
                handler = (sender, e) =>
                    {
                        element.Loaded -= handler;
                        action(element);
                    };
                element.Loaded += handler;
            }
        }
    }

}
