/*
 * Shows a long string in a TextBlock, shortened in the middle with "..." so that it fits the
 * parent's width, while the full string stays in Path and in the tooltip. On Loaded the parent is
 * captured. Unless Tag is "disablesizechanged", the parent's SizeChanged is hooked so the text is
 * trimmed again after every resize. The handlers and GetDottedPath all rely on GetTrimmedPath,
 * which measures candidates with FormattedText and drops characters around the middle until one
 * fits.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using System.Globalization;

namespace BrisaTix
{

    public class PathTrimmingTextBlock : TextBlock, INotifyPropertyChanged
    {
        /// <summary>
        /// Parent captured on Loaded, and again by GetDottedPath; its ActualWidth and MaxWidth are
        /// the limits handed to GetTrimmedPath.
        /// </summary>
        private FrameworkElement _container;

        /// <summary>
        /// Holds the untrimmed string. Empty means "not set yet", and the handlers then fall back
        /// to Text.
        /// </summary>
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(PathTrimmingTextBlock),
            new UIPropertyMetadata(""));
        public bool Sizechangedflag = true;

        public PathTrimmingTextBlock()
        {
            Loaded += PathTrimmingTextBlock_Loaded;

        }

        void PathTrimmingTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Every width read below depends on a parent, so a block without one fails here at
            // load time.
            if (Parent == null)
                throw new InvalidOperationException("PathTrimmingTextBlock must have a container such as a Grid.");

            _container = (FrameworkElement)Parent;

            //Special case for subject
            if (this.Tag == null || !this.Tag.ToString().Equals("disablesizechanged"))
            {
                // With Tag "disablesizechanged" the text is trimmed once here and never on resize,
                // and GetTrimmedPath measures against MaxWidth instead of ActualWidth.
                _container.SizeChanged += container_SizeChanged;
            }
            // When Path is empty, Text is first moved into Path so the full string survives once
            // Text is overwritten with the shortened form.
            if (Path != "")
            {
                this.ToolTip = this.Path;
                Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else
            {
                if (Text !="")
                {
                    Path = Text;
                    this.ToolTip = this.Path;
                    Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
                }
                
            }

        }

        /// <summary>
        /// Trims from Path rather than Text, so a parent that grows can bring back characters
        /// removed earlier.
        /// </summary>
        void container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Path != "")
            {
                this.ToolTip = this.Path;
                Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else
            {
                if (Text != "")
                {
                    Path = Text;
                    this.ToolTip = this.Text;
                    Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
                }
            }

        }
        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }
        /// <summary>
        /// Stores the string in Path and returns the trimmed form without assigning Text. Before
        /// layout, ActualWidth is 0, which would make GetTrimmedPath return "", so MaxWidth is used
        /// for both limits. In WPF an unset MaxWidth is positive infinity, so everything fits and
        /// Path comes back unchanged.
        /// </summary>
        public String GetDottedPath(string Text)
        {
            //Special Case
            Path = Text;
            if (Path != "")
            {
                _container = (FrameworkElement)Parent;
                if (_container.ActualWidth == 0)
                {
                    this.ToolTip = Path;
                    return GetTrimmedPath(_container.MaxWidth, _container.MaxWidth);
                }
                else
                {
                    this.ToolTip = Path;
                    return GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
                }
            }
            else
            {
                return Text;
            }
        }
        /// <summary>
        /// Splits Path into halves: trimmed holds the first Length/2 characters and txt the rest.
        /// Each failing pass then drops one character, first from the start of txt and then from
        /// the end of trimmed, in turn. Example: "abcdefgh" gives "abcd" and "efgh", and after two
        /// failing passes the candidate is "abc...fgh". Returns "" for an empty Path or a width of
        /// 0.
        /// </summary>
        public String GetTrimmedPath(double width, double MaxWidth)
        {
            //Special Case
            if (Path != "" && width != 0)
            {
                var txt = Path;
                var trimmed = "";
                FormattedText ft;
                // setval means the candidate fits; returnval means some pass failed; fl picks the
                // side that loses the next character; maxflag marks the first pass.
                bool setval = false, returnval = false, fl = false, maxflag = true;

                var split1 = txt.Substring(0, txt.Length / 2);
                txt = txt.Substring(txt.Length / 2, txt.Length - txt.Length / 2);
                trimmed = split1;
                do
                {
                    // First pass only: the whole string without an ellipsis is tested. A width
                    // inside the 15-pixel band below the limit counts as not fitting. Example:
                    // with limit 200, a width of 190 is trimmed but 180 is shown whole.
                    if (maxflag)
                    {
                        ft = new FormattedText("{0}{1}".FormatWith(trimmed, txt), CultureInfo.CurrentCulture,
                     FlowDirection.LeftToRight, FontFamily.GetTypefaces().First(),
                     this.FontSize, Foreground);
                        if (this.Tag != null && this.Tag.ToString().Equals("disablesizechanged"))
                        {
                            if (MaxWidth != 0)
                            {
                                if (ft.Width > (MaxWidth - 15) && ft.Width < MaxWidth)
                                {
                                    setval = false;
                                }
                                else
                                {
                                    setval = ft.Width < MaxWidth;
                                }

                            }
                            else
                            {
                                setval = ft.Width < MaxWidth;
                            }
                        }
                        else if (ft.Width > (width - 15) && ft.Width < width)
                        {
                            setval = false;
                        }
                        else
                        {
                            setval = ft.Width < width;
                        }
                    }
                    ft = new FormattedText("{0}...{1}".FormatWith(trimmed, txt), CultureInfo.CurrentCulture,
                 FlowDirection.LeftToRight, FontFamily.GetTypefaces().First(),
                 this.FontSize, Foreground);

                    if (!maxflag)
                    {
                        if (this.Tag != null && this.Tag.ToString().Equals("disablesizechanged"))
                        {
                            if (MaxWidth != 0)
                            {
                                setval = ft.Width < MaxWidth;
                            }

                        }
                        else
                        {
                            setval = ft.Width < width;
                        }
                    }
                    if (!setval)
                    {
                        // On the first failure the limit shrinks by 10% once, e.g. 300 becomes
                        // 270, and from then on only the ellipsis form is measured.
                        if (maxflag)
                        {
                            if (this.Tag != null && this.Tag.ToString().Equals("disablesizechanged"))
                            {
                                if (MaxWidth != 0)
                                {
                                    MaxWidth = MaxWidth - ((MaxWidth * 10) / 100);
                                    maxflag = false;
                                }
                            }
                            else
                            {
                                width = width - ((width * 10) / 100); // 10%
                                maxflag = false;
                            }
                        }
                        returnval = true;
                        if (trimmed.Length == 0 && txt.Length == 0)
                        {
                            break;
                        }
                        // The try blocks absorb the Substring exception when one side is already
                        // empty; the next pass then takes from the other side.
                        if (fl)
                        {
                            fl = false;
                            try
                            {
                                trimmed = trimmed.Substring(0, trimmed.Length - 1);
                            }
                            catch (Exception)
                            {
                                System.Console.WriteLine("Error in PathTriming " + trimmed);
                            }
                        }
                        else
                        {
                            fl = true;
                            try
                            {
                                txt = txt.Substring(1);
                            }
                            catch (Exception)
                            {
                                System.Console.WriteLine("Error in PathTriming " + txt);
                            }
                        }
                    }
                }
                while (!setval);
                // If no pass failed, the original fitted and is returned without an ellipsis.
                if (!returnval)
                {
                    return Path;
                }
                return "{0}...{1}".FormatWith(trimmed, txt);
            }
            return "";
        }
        public event PropertyChangedEventHandler PropertyChanged;

        // Raise the PropertyChanged event
        private void RaisePropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
