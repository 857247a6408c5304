// Stand-in for Hardcodet.NotifyIcon.Wpf (not served). The tray icon itself is the served H.NotifyIcon.Wpf
// TaskbarIcon, which does the work (icon, tooltip, context menu, tray mouse events, custom balloons and
// their routed events); this class only adds the members DorteVan calls under their Hardcodet names.
// H.NotifyIcon.Wpf itself claims the XAML namespace http://www.hardcodet.net/taskbar, so the XAML files
// reach this class by its CLR namespace.
using System;
using System.Windows;
using System.Windows.Threading;
using H.NotifyIcon.Core;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        private DispatcherTimer restartedCloseTimer;

        /// <summary>
        /// The icon shows as soon as the control is made, also when it is in no window (as the
        /// sync icon's control is).
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (!IsCreated)
            {
                ForceCreate(false);
            }
        }

        /// <summary>Shows a standard balloon tip with a title and a text.</summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            NotificationIcon icon = NotificationIcon.None;
            switch (symbol)
            {
                case BalloonIcon.Info:
                    icon = NotificationIcon.Info;
                    break;
                case BalloonIcon.Warning:
                    icon = NotificationIcon.Warning;
                    break;
                case BalloonIcon.Error:
                    icon = NotificationIcon.Error;
                    break;
            }
            ShowNotification(title, message, icon);
        }

        /// <summary>Stops the timer that would close the custom balloon.</summary>
        public new void ResetBalloonCloseTimer()
        {
            base.ResetBalloonCloseTimer();
            if (restartedCloseTimer != null)
            {
                restartedCloseTimer.Stop();
            }
        }

        /// <summary>Closes the custom balloon after the given time from now.</summary>
        public void RestartBalloonCloseTimer(int timeoutMilliseconds)
        {
            ResetBalloonCloseTimer();
            if (restartedCloseTimer == null)
            {
                restartedCloseTimer = new DispatcherTimer();
                restartedCloseTimer.Tick += (s, e) =>
                {
                    restartedCloseTimer.Stop();
                    CloseBalloon();
                };
            }
            restartedCloseTimer.Interval = TimeSpan.FromMilliseconds(timeoutMilliseconds);
            restartedCloseTimer.Start();
        }

        /// <summary>The tray icon that shows the given balloon element, if any.</summary>
        public static new TaskbarIcon GetParentTaskbarIcon(DependencyObject element)
        {
            return H.NotifyIcon.TaskbarIcon.GetParentTaskbarIcon(element) as TaskbarIcon;
        }
    }
}
