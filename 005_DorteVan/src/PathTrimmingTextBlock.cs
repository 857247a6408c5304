/*
 * Shows the string held in Path inside a WPF TextBlock, shortened from the middle with "..." so
 * that it fits the width of the parent element. On Loaded the parent becomes the container and,
 * unless Tag is "disablesizechanged", the container's SizeChanged is handled too. Both handlers
 * copy Text into Path when Path is empty, set the tooltip and replace Text with the result of
 * GetTrimmedPath. GetDottedPath sets Path and returns the shortened string without assigning Text.
 * A tooltip with the full string is set only when Tag is non-null and is not "NoToolTip".
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DorteVan
{
    public class PathTrimmingTextBlock : TextBlock, INotifyPropertyChanged, IDisposable
    {
        public PathTrimmingTextBlock()
        {
            Loaded += PathTrimmingTextBlock_Loaded;
        }

        /// <summary>
        /// Parent of this control, cast to FrameworkElement; its ActualWidth and MaxWidth are the
        /// space the trimmed text must fit in.
        /// </summary>
        private FrameworkElement _container;

        public bool Sizechangedflag = true;
        private void PathTrimmingTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // The control cannot be measured against anything without a parent, so loading fails
            // fast instead of trimming against a zero width.
            if (Parent == null)
            {
                throw new InvalidOperationException(
                    "PathTrimmingTextBlock must have a container such as a Grid.");
            }

            _container = (FrameworkElement)Parent;
            // With this Tag value the text is trimmed once here and never again on resize.
            if (Tag == null || Tag.ToString() != "disablesizechanged")
                _container.SizeChanged += container_SizeChanged;
            if (Path != "")
            {
                if (Tag != null && Tag.ToString() != "NoToolTip")
                    ToolTip = Path;
                else
                    ToolTip = null;
                Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else if (Text != "")
            {
                
                // Text set directly in markup becomes the full Path, so later resizes always trim
                // from the untrimmed string rather than from an already shortened Text.
                Path = Text;
                if (Tag != null && Tag.ToString() != "NoToolTip")
                    ToolTip = Path;
                else
                    ToolTip = null;
                Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else
                ToolTip = null;
        }

        private void container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Path != "")
            {
                if (Tag != null && Tag.ToString() != "NoToolTip")
                    ToolTip = Path;
                else
                    ToolTip = null;
                Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else if (Text != "")
            {
                // Path stays empty until this branch first runs, so the first resize keeps the
                // original Text as the full value.
                Path = Text;
                if (Tag != null && Tag.ToString() != "NoToolTip")
                    ToolTip = Text;
                else
                    ToolTip = null;
                Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else
                ToolTip = null;
        }

        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        /// <summary>
        /// Holds the full untrimmed string; Text only ever gets the shortened display form.
        /// Defaults to "" so the empty checks work before anything is assigned.
        /// </summary>
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(PathTrimmingTextBlock),
                                        new UIPropertyMetadata(""));

        public string GetDottedPath(string Text)
        {
            Path = Text;

            if (Path != "")
            {

                _container = (FrameworkElement)Parent;
                // ActualWidth is 0 before layout, so the container's MaxWidth is measured against
                // instead; when that is also 0, GetTrimmedPath returns "".
                if (_container.ActualWidth == 0)
                {

                    if (Tag != null && Tag.ToString() != "NoToolTip")
                        ToolTip = Text;
                    else
                        ToolTip = null;

                    return GetTrimmedPath(_container.MaxWidth,
                                          _container.MaxWidth);
                }

                if (Tag != null && Tag.ToString() != "NoToolTip")
                    ToolTip = Text;
                else
                    ToolTip = null;
                return GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else
            {
                // An empty input comes back unchanged, with no tooltip change.
                return Text;
            }


        }
        /// <summary>
        /// The MaxWidth parameter hides the control's own MaxWidth property, so in this method
        /// MaxWidth always means the argument. Returns "" when Path is empty or width is 0.
        /// </summary>
        public string GetTrimmedPath(double width, double MaxWidth)
        {
            if (Path != "" && width != 0)
            {
                string path = Path;
                string start = "";
                FormattedText text;
                bool fit = false;
                bool isDotted = false;
                bool firstin = false;
                bool checkonce = true;
                // Splits Path at its middle using integer division, e.g. "abcdefg" (length 7)
                // gives start "abc" and path "defg"; characters are then removed on both sides of
                // the split, where the ellipsis goes.
                string checkonce1 = path.Substring(0, Convert.ToInt32(path.Length / 2));
                path = path.Substring(Convert.ToInt32(path.Length / 2), path.Length - Convert.ToInt32(path.Length / 2));
                start = checkonce1;
                do
                {

                    if (checkonce == true)
                    {
                        text = new FormattedText("{0}{1}".FormatWith(start, path),
                             CultureInfo.CurrentCulture,
                             FlowDirection.LeftToRight,
                             FontFamily.GetTypefaces().First(),
                             FontSize,
                             Foreground);
                        // Only on the first pass is the full string, without an ellipsis,
                        // measured.
                        if (Tag != null && Tag.ToString() == "disablesizechanged")
                        {

                            if (MaxWidth != 0)
                            {
                                // A width less than 15 units narrower than the limit counts as not
                                // fitting, e.g. with width 200 a text 190 wide fails and a text
                                // 180 wide fits. With MaxWidth 0 nothing can fit, because the
                                // width is compared with 0.
                                if (text.Width > MaxWidth - 15 && text.Width < MaxWidth)
                                    fit = false;
                                else
                                    fit = text.Width < MaxWidth;
                            }
                            else
                            {
                                fit = text.Width < MaxWidth;
                            }
                        }

                        else
                        {
                            if (text.Width > width - 15 && text.Width < width)
                                fit = false;
                            else
                                fit = text.Width < width;
                        }

                    }

                    // The ellipsis form is measured on every pass but decides the fit only after
                    // the first pass has failed.
                    text = new FormattedText("{0}...{1}".FormatWith(start, path),
                        CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight,
                        FontFamily.GetTypefaces().First(),
                        FontSize,
                        Foreground);

                    if (checkonce == false)
                    {
                        if (Tag != null && Tag.ToString() == "disablesizechanged")
                        {


                            if (MaxWidth != 0)
                            {
                                fit = text.Width < MaxWidth;
                            }
                        }

                        else
                        {
                            fit = text.Width < width;
                        }

                    }

                    // Shrinks the limit by 10% only once, e.g. 200 becomes 180; checkonce then
                    // stays false, so all later passes compare the ellipsis form against 180. When
                    // MaxWidth is 0, checkonce stays true and characters are removed until both
                    // halves are empty, giving "...".
                    if (!fit)
                    {
                        if (checkonce == true)
                        {
                            if (Tag != null && Tag.ToString() == "disablesizechanged")
                            {
                                if (MaxWidth != 0)
                                {
                                    MaxWidth -= ((MaxWidth * 10) / 100);
                                    checkonce = false;

                                }


                            }

                            else
                            {
                                width -= ((width * 10) / 100);
                                checkonce = false;
                            }
                        }



                        // Removal alternates sides: the first cut takes the first character of
                        // path, the next takes the last character of start, and so on, e.g.
                        // "abc...defg" becomes "abc...efg", then "ab...efg".
                        isDotted = true;
                        if (firstin)
                        {
                            firstin = false;
                            try
                            {
                                // Once start is empty, Substring(0, -1) throws; the exception is
                                // logged and only path keeps shrinking.
                                start = start.Substring(0, start.Length - 1);
                            }
                            catch (Exception)
                            {
                                Console.WriteLine("Error in PathTriming " + start);
                            }
                        }
                        else
                        {
                            firstin = true;
                            try
                            {
                                // Once path is empty, Substring(1) throws in the same way and only
                                // start keeps shrinking.
                                path = path.Substring(1);
                            }
                            catch (Exception)
                            {
                                Console.WriteLine("Error in PathTriming " + path);
                            }
                        }
                    }
                }
                while (!fit && (start.Length > 0 || path.Length > 0));

               
                // When the first full-string check already fits, the original Path is returned
                // unchanged, with no ellipsis.
                if (!isDotted)
                {
                    return Path;
                }

                return "{0}...{1}".FormatWith(start, path);
            }
            else
            {
                return "";
            }
        }
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name, only when at least one handler is attached.
        /// </summary>
        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region IDisposable

        ~PathTrimmingTextBlock()
        {
            // The finalizer runs Dispose so the event handlers are detached even when Dispose was
            // never called.
            Dispose();
        }

        public void Dispose()
        {

            // The detaching is queued to the control's Dispatcher with BeginInvoke, so it runs on
            // the UI thread later, not on the caller's thread. This includes the finalizer thread.
            Dispatcher.BeginInvoke(new Action(() =>
                       {
                           Loaded -= PathTrimmingTextBlock_Loaded;
                           if (_container != null)
                           {
                               // Unhooks the resize handler and clears the reference, so a later
                               // Loaded takes the parent again.
                               _container.SizeChanged -= container_SizeChanged;
                               _container = null;
                           }
                       }));


        }

        #endregion
    }
}
