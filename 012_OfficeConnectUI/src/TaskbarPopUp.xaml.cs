/*
 * Notification popup built from a message, an optional title, an optional highlighted image style
 * and an optional help link. Window_Loaded places the inner popup near the bottom-right corner of
 * the desktop work area and opens it. If StartCloseTimerJob is called, the popup closes itself
 * after ten seconds; clicking the close image closes it at once. The office document and
 * application properties are only stored here for callers to read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Markup;
using SeldaTra;
using OfficeConnectUI.MSOffice;




namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for TaskbarPopUp.xaml
    /// </summary>
    public partial class TaskbarPopUp : Popup
    {
        private DispatcherTimer mobjTimerClose;
        private OfficeDocument mobjOfficeDoc = null;
        private OfficeApplication mobjOfficeApplication = null;

        private Rect desktopWorkingArea;

        public OfficeDocument OfficeDoc
        {
            get
            {
                return mobjOfficeDoc;
            }
            set
            {
                mobjOfficeDoc = value;
            }
        }
        public OfficeApplication OfficeApplication
        {
            get
            {
                return mobjOfficeApplication;
            }
            set
            {
                mobjOfficeApplication = value;
            }
        }
        /// <summary>
        /// When IsImageVisible is true the title stays hidden even if one was given, and the
        /// background and border switch to the highlight colours.
        /// </summary>
        public TaskbarPopUp(string message, string Title, bool IsImageVisible, bool showKnowMoreLink)
        {
            InitializeComponent();

            if (Title != null && Title.Length > 0)
            {
                txtMessageTitle.Visibility = System.Windows.Visibility.Visible;
                txtMessageTitle.Text = Title;
            }

            if (IsImageVisible)
            {
                img.Visibility = System.Windows.Visibility.Visible;
                txtMessageTitle.Visibility = System.Windows.Visibility.Collapsed;
                LayoutRoot.Background = (SolidColorBrush)(new BrushConverter().ConvertFrom("#F0a20a"));
                MessagePanelinvite.BorderBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom("#d49416"));
            }

            if (showKnowMoreLink)
            {
                tblkKnowMore.Visibility = System.Windows.Visibility.Visible;
            }
            txtMessage.Text = message;

            mobjOfficeDoc = null;
        }
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsOpen = false;
        }

        /// <summary>
        /// Each call creates a new timer; the tick handler stops it, so it closes the popup once.
        /// </summary>
        public void StartCloseTimerJob()
        {
            mobjTimerClose = new DispatcherTimer();
            mobjTimerClose.Tick += new System.EventHandler(mobjTimerClose_Tick);
            mobjTimerClose.Interval = TimeSpan.FromSeconds(10);
            mobjTimerClose.Start();
        }

        public void mobjTimerClose_Tick(object sender, System.EventArgs e)
        {
            mobjTimerClose.Stop();
            CloseWindow();
        }

        private void CloseWindow()
        {
            IsOpen = false;
        }
        /// <summary>
        /// UpdateLayout runs before the offsets are computed so LayoutRoot's ActualWidth and
        /// ActualHeight hold measured sizes. For example, a 1920x1040 work area and 300x100 content
        /// give offsets of 1595 and 910.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            desktopWorkingArea = System.Windows.SystemParameters.WorkArea;
            popCoAuthor.PlacementRectangle = desktopWorkingArea;
            popCoAuthor.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            this.UpdateLayout();
            popCoAuthor.HorizontalOffset = desktopWorkingArea.Width - LayoutRoot.ActualWidth - 25;
            popCoAuthor.VerticalOffset = desktopWorkingArea.Height - LayoutRoot.ActualHeight - 30;
            this.UpdateLayout();
            popCoAuthor.IsOpen = true;
        }
        /// <summary>
        /// Failures to launch the help page are logged instead of thrown to the UI.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.StartProcess("http://help.fenrodor.example/?p=17909", string.Empty, false, false);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnHelp_Click " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Info);
            }
        }

        /// <summary>
        /// Lets the text block open the same help page; it passes null arguments because
        /// Hyperlink_Click does not use them.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hyperlink_Click(null,null);
        }
    }
}
