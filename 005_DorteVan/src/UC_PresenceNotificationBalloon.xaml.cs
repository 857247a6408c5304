/*
 * Shows a balloon announcing a contact's presence and opens a chat with that contact when clicked.
 * The control keeps the contact's ID and name from its constructor. On a press it looks up the
 * stored conversation, or builds a new chat record, and hands it to the main frame before closing
 * itself. The hover handlers hold the balloon open while the pointer is over it and restart the
 * close timer when the pointer leaves. The isClosing flag stops a hover from reviving a balloon
 * that is already closing.
 */
namespace DorteVan
{
    using Hardcodet.Wpf.TaskbarNotification;
    using DorteVan.Data;
    using SeldaTra;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for UC_PresenceNotificationBalloon.xaml
    /// </summary>
    public partial class UC_PresenceNotificationBalloon : UserControl, IComponentConnector
    {
        private MainFrame MainFrameControl;
        public TaskbarIcon taskbarIcon_local;
        public Popup popup;
        /// <summary>
        /// Set once closing starts and never cleared here, so after that point hover no longer
        /// resets the close timer.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// When true, leaving the balloon does not restart its close timer.
        /// </summary>
        private bool Ispopclicked;
        public int currentMessagePosition;   

        private string strID;
        private MainFrame mainFrame;
        private string pstruserName;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// strID is the key for the conversation lookup on click. pstruserName fills in the name
        /// only when no stored conversation exists.
        /// </summary>
        public UC_PresenceNotificationBalloon(MainFrame pMainFrameControl, string strID, string pstruserName)
        {
            this.InitializeComponent();
            this.refreshResourceBundleUI();
            this.MainFrameControl = pMainFrameControl;
            this.strID = strID;
            this.pstruserName = pstruserName;
            TaskbarIcon.AddBalloonClosingHandler(this, new RoutedEventHandler(this.OnBalloonClosing));
        }

        public void CloseTaskIcon()
        {
            try
            {
                TaskbarIcon parentTaskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                // Set before the close calls, so it takes effect even if closing fails and the
                // exception is logged.
                this.isClosing = true;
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

        /// <summary>
        /// Resetting the parent icon's close timer keeps the balloon up while the pointer is over
        /// it. Nothing happens when there is no parent icon or the balloon is already closing.
        /// </summary>
        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!this.isClosing)
            {
                TaskbarIcon parentTaskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                if (parentTaskbarIcon != null)
                {
                    parentTaskbarIcon.ResetBalloonCloseTimer();
                }
            }
        }

        /// <summary>
        /// Restarts the close countdown through StartTimer, so the balloon goes away some time
        /// after the pointer leaves.
        /// </summary>
        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.Ispopclicked)
            {
                this.StartTimer();
            }
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.CloseTaskIcon();
        }

        /// <summary>
        /// Handles the tunnelling Preview event, so it runs before child elements under the grid
        /// receive the press.
        /// </summary>
        private void Maingrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ConversationData datainfo = null;
                datainfo = ConversationRepository.GetConversation(this.strID);
                // With no stored conversation, it builds a fresh "chat" record from the
                // constructor's ID and name, so the chat screen can still open.
                if (datainfo == null)
                {
                    datainfo = new ConversationData(string.Empty);
                    datainfo.userID = this.strID;
                    datainfo.type = "chat";
                    datainfo.userName = this.pstruserName;
                }
                // The chat screen is shown before the balloon is closed. If DisplayChatScreen
                // throws, the balloon stays open and the error is logged.
                this.MainFrameControl.DisplayChatScreen(datainfo);
                this.CloseTaskIcon();
            }
            catch (Exception exception)
            {
                Helper.WriteToLogFile("Maingrid_PreviewMouseLeftButtonDown ex_ " + exception.Message, LoggingLevel.ERROR, null, true);
            }
        }

        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
        }

        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            Popup parent = (Popup) base.Parent;
            if (parent != null)
            {
                parent.IsOpen = false;
            }
        }

        public void refreshResourceBundleUI()
        {
            this.brdPresenceNotification.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(this.resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.brdSetting.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(this.resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.grdSetting.Background = new SolidColorBrush(Helper.returnBrushColor(this.resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        /// <summary>
        /// Restarts the parent icon's close timer with 0x1770 (6000). It does nothing when the
        /// balloon has no parent TaskbarIcon.
        /// </summary>
        public void StartTimer()
        {
            TaskbarIcon parentTaskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            if (parentTaskbarIcon != null)
            {
                parentTaskbarIcon.RestartBalloonCloseTimer(0x1770);
            }
        }
    }
}
