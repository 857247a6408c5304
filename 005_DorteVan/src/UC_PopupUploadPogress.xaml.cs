/*
 * Shows a balloon that reports an upload's progress. The constructor sets the message with the
 * file's name and scales the progress bar to the file's size in bytes. Callers then push progress
 * through SetProgressBarStatus_Upload. CloseTaskIcon closes the balloon through whichever taskbar
 * icon hosts it. OnFadeOutCompleted closes the enclosing Popup once the fade-out finishes.
 */
namespace DorteVan
{
    using Hardcodet.Wpf.TaskbarNotification;
    using SeldaTra;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for UC_PopupUploadPogress.xaml
    /// </summary>
    public partial class UC_PopupUploadPogress : UserControl, IComponentConnector
    {
        /// <summary>
        /// Registered with an empty-string default, so reading BalloonText before any set gives ""
        /// and not null.
        /// </summary>
        public static readonly DependencyProperty BalloonTextProperty = DependencyProperty.Register("BalloonText", typeof(string), typeof(UC_PopupUploadPogress), new FrameworkPropertyMetadata(""));
        private MainFrame MainFrameControl;
        public TaskbarIcon taskbarIcon_local;
        public Popup popup;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// Has no try block, so if the path is invalid or the file is missing, reading
        /// FileInfo.Length throws to the caller. In that case no balloon is built.
        /// </summary>
        public UC_PopupUploadPogress(MainFrame MainFrameControl, string path)
        {
            this.InitializeComponent();
            // Runs after InitializeComponent because the named borders it recolours only exist
            // once the XAML has been loaded.
            this.refreshResourceBundleUI();
            this.rtbNotificationBody.Text = "Uploading document (" + Path.GetFileName(path) + ") to FenroDor";
            this.fileStatusBar.prgBarStatus1.Maximum = new FileInfo(path).Length;
            this.fileStatusBar.prgBarStatus1.Foreground = (SolidColorBrush) base.FindResource("PBInProgress");
            this.MainFrameControl = MainFrameControl;
            TaskbarIcon.AddBalloonClosingHandler(this, new RoutedEventHandler(this.OnBalloonClosing));
        }

        public string BalloonText
        {
            get
            {
                return (string) base.GetValue(BalloonTextProperty);
            }
            set
            {
                base.SetValue(BalloonTextProperty, value);
            }
        }

        /// <summary>
        /// Prefers the TaskbarIcon found through the control's attached parent property. It uses
        /// taskbarIcon_local only when there is no such parent, so the caller must set that field
        /// for balloons shown outside a parent icon. Any exception, including one from an unset
        /// field, is logged, not thrown.
        /// </summary>
        public void CloseTaskIcon()
        {
            try
            {
                TaskbarIcon parentTaskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                if (parentTaskbarIcon != null)
                {
                    if (parentTaskbarIcon.CustomBalloon != null)
                    {
                        parentTaskbarIcon.CloseBalloon();
                    }
                }
                else if (this.taskbarIcon_local.CustomBalloon != null)
                {
                    this.taskbarIcon_local.CloseBalloon();
                }
            }
            catch (Exception exception)
            {
                Helper.WriteToLogFile("CloseTaskIcon ex_ " + exception.Message, LoggingLevel.ERROR, null, true);
            }
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.CloseTaskIcon();
        }

        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Assumes the control sits directly inside a Popup. Closing that Popup is what removes the
        /// balloon from the screen.
        /// </summary>
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            Popup parent = (Popup) base.Parent;
            if (parent != null)
            {
                parent.IsOpen = false;
            }
        }

        /// <summary>
        /// Reads one colour string from the "CommonResourceBundle" bundle and builds a separate
        /// brush for each of the two borders.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            this.brdPopupUpload.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(this.resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.brdCancel.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(this.resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        /// <summary>
        /// The value is measured on the byte scale set as Maximum in the constructor. For a
        /// 2048-byte file, passing 1024 fills half the bar.
        /// </summary>
        public void SetProgressBarStatus_Upload(long pintProgressPercentage)
        {
            this.fileStatusBar.prgBarStatus1.Value = pintProgressPercentage;
        }

    }
}
