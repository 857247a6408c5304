/*
 * Each attached property pairs a static field with Get and Set methods named after it, which is
 * how XAML finds the property. The methods only read and write the value on the object they are
 * given.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrisaTix
{
    /// <summary>
    /// Attached properties of the folder tree's items: the icon path the header shows, and the
    /// loading state of the item's children (loading, loaded, canceled) that FenroDorFolderLibrary
    /// sets and its item template shows.
    /// </summary>
    public static class TreeViewItemProps
    {
        /// <summary>
        /// An item with no value set reports an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty ItemImageNameProperty =
            DependencyProperty.RegisterAttached("ItemImageName", typeof(string), typeof(TreeViewItemProps), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The three state flags each default to false and are independent of one another. Nothing
        /// here keeps only one of them true at a time.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.RegisterAttached("IsLoading", typeof(bool), typeof(TreeViewItemProps), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsLoadedProperty =
            DependencyProperty.RegisterAttached("IsLoaded", typeof(bool), typeof(TreeViewItemProps), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsCanceledProperty =
            DependencyProperty.RegisterAttached("IsCanceled", typeof(bool), typeof(TreeViewItemProps), new UIPropertyMetadata(false));

        public static string GetItemImageName(DependencyObject obj)
        {
            return (string)obj.GetValue(ItemImageNameProperty);
        }

        public static void SetItemImageName(DependencyObject obj, string value)
        {
            obj.SetValue(ItemImageNameProperty, value);
        }

        public static bool GetIsLoading(DependencyObject obj)
        {
            // The cast cannot meet null, because the property is registered as bool with a default
            // of false.
            return (bool)obj.GetValue(IsLoadingProperty);
        }

        public static void SetIsLoading(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLoadingProperty, value);
        }

        public static bool GetIsLoaded(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsLoadedProperty);
        }

        public static void SetIsLoaded(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLoadedProperty, value);
        }

        public static bool GetIsCanceled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCanceledProperty);
        }

        public static void SetIsCanceled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsCanceledProperty, value);
        }
    }
}
