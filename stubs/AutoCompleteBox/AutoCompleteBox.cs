// Stand-in for the WPF Toolkit AutoCompleteBox (assembly System.Windows.Controls.Input.Toolkit), which is
// not served here. A text box with a drop-down list of the ItemsSource entries that pass the filter:
// the members the client calls (Text, SearchText, ItemsSource, SelectedItem, ItemFilter, FilterMode,
// ValueMemberPath, MinimumPrefixLength, IsDropDownOpen, PopulateComplete, and the Populating,
// DropDownClosing and TextChanged events). Its template names the text box part "Text".
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

[assembly: System.Windows.ThemeInfo(System.Windows.ResourceDictionaryLocation.None, System.Windows.ResourceDictionaryLocation.SourceAssembly)]

namespace System.Windows.Controls
{
    public enum AutoCompleteFilterMode
    {
        None,
        StartsWith,
        StartsWithCaseSensitive,
        Contains,
        ContainsCaseSensitive,
        Equals,
        EqualsCaseSensitive,
        Custom
    }

    public delegate bool AutoCompleteFilterPredicate<T>(string search, T item);

    public class PopulatingEventArgs : RoutedEventArgs
    {
        public PopulatingEventArgs(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void PopulatingEventHandler(object sender, PopulatingEventArgs e);

    public class RoutedPropertyChangingEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangingEventArgs(T oldValue, T newValue, bool isCancelable)
        {
            OldValue = oldValue;
            NewValue = newValue;
            IsCancelable = isCancelable;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
        public bool IsCancelable { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void RoutedPropertyChangingEventHandler<T>(object sender, RoutedPropertyChangingEventArgs<T> e);

    [TemplatePart(Name = "Text", Type = typeof(TextBox))]
    [TemplatePart(Name = "Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "Selector", Type = typeof(ListBox))]
    public class AutoCompleteBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register("SearchText", typeof(string), typeof(AutoCompleteBox),
            new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox),
            new PropertyMetadata(null));
        /// <summary>
        /// Setting SelectedItem from outside, as through a binding, leaves Text as it is in this
        /// stub, whereas the toolkit's AutoCompleteBox writes the chosen item's text into the box.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(AutoCompleteBox),
            new PropertyMetadata(false, OnIsDropDownOpenChanged));
        public static readonly DependencyProperty MinimumPrefixLengthProperty = DependencyProperty.Register("MinimumPrefixLength", typeof(int), typeof(AutoCompleteBox),
            new PropertyMetadata(1));
        public static readonly DependencyProperty FilterModeProperty = DependencyProperty.Register("FilterMode", typeof(AutoCompleteFilterMode), typeof(AutoCompleteBox),
            new PropertyMetadata(AutoCompleteFilterMode.StartsWith));
        public static readonly DependencyProperty ValueMemberPathProperty = DependencyProperty.Register("ValueMemberPath", typeof(string), typeof(AutoCompleteBox),
            new PropertyMetadata(null));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(AutoCompleteBox),
            new PropertyMetadata(null));

        private TextBox textBox;
        private Popup popup;
        private ListBox selector;
        private bool ignoreTextChange;
        private bool ignoreDropDownChange;

        static AutoCompleteBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCompleteBox), new FrameworkPropertyMetadata(typeof(AutoCompleteBox)));
        }

        public event PopulatingEventHandler Populating;
        public event RoutedPropertyChangingEventHandler<bool> DropDownClosing;
        public event RoutedEventHandler TextChanged;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>The text the last search was made with.</summary>
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            private set { SetValue(SearchTextProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public int MinimumPrefixLength
        {
            get { return (int)GetValue(MinimumPrefixLengthProperty); }
            set { SetValue(MinimumPrefixLengthProperty, value); }
        }

        public AutoCompleteFilterMode FilterMode
        {
            get { return (AutoCompleteFilterMode)GetValue(FilterModeProperty); }
            set { SetValue(FilterModeProperty, value); }
        }

        public string ValueMemberPath
        {
            get { return (string)GetValue(ValueMemberPathProperty); }
            set { SetValue(ValueMemberPathProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>A filter of its own; when set it decides instead of FilterMode.</summary>
        public AutoCompleteFilterPredicate<object> ItemFilter { get; set; }

        public override void OnApplyTemplate()
        {
            if (textBox != null)
                textBox.TextChanged -= TextBox_TextChanged;
            if (popup != null)
                popup.Closed -= Popup_Closed;
            if (selector != null)
                selector.PreviewMouseLeftButtonUp -= Selector_MouseUp;

            base.OnApplyTemplate();
            textBox = GetTemplateChild("Text") as TextBox;
            popup = GetTemplateChild("Popup") as Popup;
            selector = GetTemplateChild("Selector") as ListBox;

            if (textBox != null)
            {
                ignoreTextChange = true;
                textBox.Text = Text ?? string.Empty;
                ignoreTextChange = false;
                textBox.TextChanged += TextBox_TextChanged;
            }
            if (popup != null)
                popup.Closed += Popup_Closed;
            if (selector != null)
                selector.PreviewMouseLeftButtonUp += Selector_MouseUp;
        }

        /// <summary>
        /// Shows the entries of ItemsSource that pass the filter for SearchText. Called after
        /// Populating unless a handler cancelled it, in which case the handler calls it.
        /// </summary>
        public void PopulateComplete()
        {
            string search = SearchText ?? string.Empty;
            List<object> view = new List<object>();
            if (ItemsSource != null)
            {
                foreach (object item in ItemsSource)
                {
                    if (Passes(search, item))
                        view.Add(item);
                }
            }
            if (selector != null)
                selector.ItemsSource = view;
            IsDropDownOpen = view.Count > 0 && search.Length >= MinimumPrefixLength && (textBox == null || textBox.IsKeyboardFocusWithin);
        }

        private bool Passes(string search, object item)
        {
            // Here a set ItemFilter decides whatever FilterMode is, and setting it leaves
            // FilterMode unchanged, whereas the toolkit's ItemFilter switches FilterMode to
            // Custom.
            if (ItemFilter != null)
                return ItemFilter(search, item);
            string value = FormatValue(item) ?? string.Empty;
            switch (FilterMode)
            {
                case AutoCompleteFilterMode.None:
                    return true;
                case AutoCompleteFilterMode.StartsWith:
                    return value.StartsWith(search, StringComparison.CurrentCultureIgnoreCase);
                case AutoCompleteFilterMode.StartsWithCaseSensitive:
                    return value.StartsWith(search, StringComparison.CurrentCulture);
                case AutoCompleteFilterMode.Contains:
                    return value.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case AutoCompleteFilterMode.ContainsCaseSensitive:
                    return value.IndexOf(search, StringComparison.CurrentCulture) >= 0;
                case AutoCompleteFilterMode.Equals:
                    return string.Equals(value, search, StringComparison.CurrentCultureIgnoreCase);
                case AutoCompleteFilterMode.EqualsCaseSensitive:
                    return string.Equals(value, search, StringComparison.CurrentCulture);
                default:
                    return true;
            }
        }

        /// <summary>The text of an entry: its ValueMemberPath property, else ToString().</summary>
        private string FormatValue(object item)
        {
            if (item == null)
                return string.Empty;
            object value = item;
            if (!string.IsNullOrEmpty(ValueMemberPath))
            {
                // This walks dotted names by reflection and also reads public fields, whereas the
                // toolkit reads ValueMemberPath through a WPF binding, which reads properties
                // only.
                foreach (string part in ValueMemberPath.Split('.'))
                {
                    if (value == null)
                        break;
                    PropertyInfo property = value.GetType().GetProperty(part);
                    FieldInfo field = property == null ? value.GetType().GetField(part) : null;
                    value = property != null ? property.GetValue(value, null) : field != null ? field.GetValue(value) : null;
                }
            }
            return value == null ? string.Empty : value.ToString();
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox box = (AutoCompleteBox)d;
            string text = (string)e.NewValue ?? string.Empty;
            if (box.textBox != null && box.textBox.Text != text)
            {
                box.ignoreTextChange = true;
                box.textBox.Text = text;
                box.textBox.CaretIndex = text.Length;
                box.ignoreTextChange = false;
            }
            if (box.TextChanged != null)
                box.TextChanged(box, new RoutedEventArgs());
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ignoreTextChange)
                return;
            string text = textBox.Text;
            Text = text;
            SelectedItem = null;
            SearchText = text;
            if (text.Length >= MinimumPrefixLength && MinimumPrefixLength >= 0)
            {
                // Populating is raised at once and synchronously on each text change; the
                // toolkit's MinimumPopulateDelay, which can hold it back, does not exist here.
                PopulatingEventArgs args = new PopulatingEventArgs(text);
                if (Populating != null)
                    Populating(this, args);
                if (!args.Cancel)
                    PopulateComplete();
            }
            else
            {
                if (selector != null)
                    selector.ItemsSource = null;
                IsDropDownOpen = false;
            }
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox box = (AutoCompleteBox)d;
            if (box.ignoreDropDownChange)
                return;
            bool open = (bool)e.NewValue;
            if (!open)
            {
                RoutedPropertyChangingEventArgs<bool> args = new RoutedPropertyChangingEventArgs<bool>(true, false, true);
                if (box.DropDownClosing != null)
                    box.DropDownClosing(box, args);
                if (args.Cancel)
                {
                    box.ignoreDropDownChange = true;
                    box.IsDropDownOpen = true;
                    box.ignoreDropDownChange = false;
                    return;
                }
            }
            // Opening raises no event in this stub, whereas the toolkit raises a cancelable
            // DropDownOpening before the drop-down opens.
            if (box.popup != null)
                box.popup.IsOpen = open;
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            if (IsDropDownOpen)
                IsDropDownOpen = false;
        }

        private void Selector_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject source = e.OriginalSource as DependencyObject;
            ListBoxItem container = source == null ? null : ItemsControl.ContainerFromElement(selector, source) as ListBoxItem;
            if (container != null)
                Commit(selector.ItemContainerGenerator.ItemFromContainer(container));
        }

        /// <summary>Takes an entry of the drop-down: it becomes SelectedItem and its text the Text.</summary>
        private void Commit(object item)
        {
            SelectedItem = item;
            ignoreTextChange = true;
            Text = FormatValue(item);
            ignoreTextChange = false;
            IsDropDownOpen = false;
            if (textBox != null)
                textBox.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // With the drop-down closed, no key is handled here, so F4 does nothing, whereas in
            // the toolkit F4 opens or closes the drop-down.
            if (e.Handled || selector == null || !IsDropDownOpen)
                return;
            switch (e.Key)
            {
                // Arrow keys only move the list's highlight here, and SelectedItem and Text change
                // only on Enter or a click, whereas the toolkit already takes the highlighted
                // entry as SelectedItem.
                case Key.Down:
                    if (selector.SelectedIndex < selector.Items.Count - 1)
                        selector.SelectedIndex++;
                    selector.ScrollIntoView(selector.SelectedItem);
                    e.Handled = true;
                    break;
                case Key.Up:
                    if (selector.SelectedIndex > 0)
                        selector.SelectedIndex--;
                    selector.ScrollIntoView(selector.SelectedItem);
                    e.Handled = true;
                    break;
                case Key.Enter:
                    if (selector.SelectedItem != null)
                    {
                        Commit(selector.SelectedItem);
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    IsDropDownOpen = false;
                    e.Handled = true;
                    break;
            }
        }
    }
}
