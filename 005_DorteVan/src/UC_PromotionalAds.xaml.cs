/*
 * Rotates three promotional banners for accounts that are not premium, changing the banner once a
 * minute with a DispatcherTimer. Five parallel arrays hold each banner's image, background colour,
 * text, learn-more image and close image. Promotionalcount indexes them: ChangePromotionalAds
 * shows one slot and moves the counter past it, and the click handler uses Promotionalcount - 1 to
 * find which banner is on screen. StartPromotionalAds and StopPromotionalAds show or hide the
 * control and reset the rotation. The close area offers an upgrade instead of closing anything.
 */
namespace DorteVan
{
    using SeldaTra;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for UC_PromotionalAds.xaml
    /// </summary>
    public partial class UC_PromotionalAds : UserControl, IComponentConnector
    {
        /// <summary>
        /// Always one past the slot on screen after a change. The value 0 means nothing has been
        /// shown since the last start or stop.
        /// </summary>
        private int Promotionalcount;
        public DispatcherTimer PromotionalAdsChangeTimer;
        public MainFrame MainFrameControl { get; set; }

        /// <summary>
        /// Every array must keep exactly three entries in the same order, to match the wrap at 3 in
        /// ChangePromotionalAds and the three branches in UserControl_MouseLeftButtonUp.
        /// </summary>
        private string[] PromotionalAdsimagearr = new string[3];
        private string[] PromotionalAdsBackgoundarr = new string[3];
        private string[] PromotionalAdsTextarr = new string[3];
        private string[] PromotionalAdsLearnMoreImage = new string[3];
        private string[] PromotionalAdsCloseImage = new string[3];

        /// <summary>
        /// Only builds the timer and fills the arrays; the timer does not start until
        /// StartPromotionalAds runs. Any failure is logged, so the control can exist with its
        /// arrays partly filled.
        /// </summary>
        public UC_PromotionalAds()
        {
            this.InitializeComponent();
            try
            {
                this.PromotionalAdsChangeTimer = new DispatcherTimer();
                this.PromotionalAdsChangeTimer.Interval = TimeSpan.FromMinutes(1.0);
                this.PromotionalAdsChangeTimer.Tick += new EventHandler(this.PromotionalAdsChangeTimer_Tick);
                this.PromotionalAdsimagearr[0] = "pack://application:,,,/Resources/UserControl/premium.png";
                this.PromotionalAdsimagearr[1] = "pack://application:,,,/Resources/UserControl/Tinytake_Promotions.png";
                this.PromotionalAdsimagearr[2] = "pack://application:,,,/Resources/UserControl/FenroDor_promotionals.png";
                this.PromotionalAdsBackgoundarr[0] = "#F4F4F4";
                this.PromotionalAdsBackgoundarr[1] = "#f05026";
                this.PromotionalAdsBackgoundarr[2] = "#313131";
                this.PromotionalAdsLearnMoreImage[0] = "pack://application:,,,/Resources/UserControl/learn_more_btn_OC.png";
                this.PromotionalAdsLearnMoreImage[1] = "pack://application:,,,/Resources/UserControl/learn_more_btn.png";
                this.PromotionalAdsLearnMoreImage[2] = "pack://application:,,,/Resources/UserControl/learn_more_btn.png";
                this.PromotionalAdsCloseImage[0] = "pack://application:,,,/Resources/UserControl/Close2.png";
                this.PromotionalAdsCloseImage[1] = "pack://application:,,,/Resources/UserControl/Close2.png";
                this.PromotionalAdsCloseImage[2] = "pack://application:,,,/Resources/UserControl/Close2.png";
                this.PromotionalAdsTextarr[0] = "";
                this.PromotionalAdsTextarr[1] = "Screen capture & share.";
                this.PromotionalAdsTextarr[2] = "Modern Intranet & Collaboration platform.";
            }
            catch (Exception exception)
            {
                Helper.WriteToLogFile("UC_PromotionalAds" + exception.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Catches and logs errors, so a failed change does not escape from the dispatcher tick.
        /// </summary>
        private void PromotionalAdsChangeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.ChangePromotionalAds();
            }
            catch (Exception exception)
            {
                Helper.WriteToLogFile("PromotionalAdsChangeTimer_Tick" + exception.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// MainFrameControl must be set before this call; otherwise the premium check throws and
        /// the error is only logged. Premium accounts get no banners and no timer.
        /// </summary>
        public void StartPromotionalAds()
        {
            try
            {
                if (!this.MainFrameControl.ISPremiumAccount)
                {
                    base.Visibility = Visibility.Visible;
                    // Resets to slot 0 and shows it at once, so the first banner appears without
                    // waiting for the timer's first minute.
                    this.Promotionalcount = 0;
                    this.ChangePromotionalAds();
                    this.PromotionalAdsChangeTimer.Start();
                }
            }
            catch (Exception exception)
            {
                Helper.WriteToLogFile("StartPromotionalAds" + exception.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Resets the counter to 0. A click after this matches no slot, since Promotionalcount - 1
        /// is -1, and opens nothing.
        /// </summary>
        public void StopPromotionalAds()
        {
            try
            {
                this.PromotionalAdsChangeTimer.Stop();
                this.Promotionalcount = 0;
                base.Visibility = Visibility.Collapsed;
            }
            catch (Exception exception)
            {
                Helper.WriteToLogFile("StopPromotionalAds" + exception.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Wraps before indexing, then shows the slot and advances. Starting from 0, calls show
        /// slots 0, 1 and 2, leaving the counter at 1, 2 and 3. The fourth call sees 3, resets it
        /// to 0 and shows slot 0 again.
        /// </summary>
        public void ChangePromotionalAds()
        {
            try
            {
                if (this.Promotionalcount == 3)
                {
                    this.Promotionalcount = 0;
                }
                // Slot 0 has empty text, so the message block is hidden for it and shown for the
                // other two slots.
                if (this.Promotionalcount == 0)
                {
                    this.txtPromotionalMessage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.txtPromotionalMessage.Visibility = Visibility.Visible;
                }
                this.imgPromotionalAds.Source = new BitmapImage(new Uri(this.PromotionalAdsimagearr[this.Promotionalcount], UriKind.RelativeOrAbsolute));
                this.txtPromotionalMessage.Text = this.PromotionalAdsTextarr[this.Promotionalcount];
                BrushConverter converter = new BrushConverter();
                this.promoborder.Background = (Brush) converter.ConvertFrom(this.PromotionalAdsBackgoundarr[this.Promotionalcount]);
                this.imgLearnmore.Source = new BitmapImage(new Uri(this.PromotionalAdsLearnMoreImage[this.Promotionalcount], UriKind.RelativeOrAbsolute));
                this.imgCancelSearch.Source = new BitmapImage(new Uri(this.PromotionalAdsCloseImage[this.Promotionalcount], UriKind.RelativeOrAbsolute));
                // Advancing after display is what leaves the counter one ahead; the click handler
                // subtracts 1 to undo this.
                this.Promotionalcount++;
            }
            catch (Exception exception)
            {
                Helper.WriteToLogFile("ChangePromotionalAds" + exception.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// The close area does not hide the ads. It offers an upgrade. The answer is read from the
        /// static ConnectorHelper.mstrResult after ShowMessage returns.
        /// </summary>
        private void gridclose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string msgtext = string.Format("\nOffice Chat premium gives you full administration and control over users, messages and devices.\n\nWould you like to upgrade your account now?", new object[0]);
                ConnectorHelper.ShowMessage(msgtext, "Upgrade to Office Chat Premium", "Upgrade Now", "OFFICECHATICON", this.MainFrameControl.mainApplicationWindowObject, "Upgrade to Office Chat Premium to hide promotions.", false, false);
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    string url = string.Empty;
                    if (this.MainFrameControl.CurrentSite.CurrentSiteNavigationPath.StartsWith("http"))
                    {
                        if (this.MainFrameControl.CurrentSite.CurrentSiteNavigationPath.StartsWith("https"))
                        {
                            url = this.MainFrameControl.CurrentSite.CurrentSiteNavigationPath;
                        }
                        else
                        {
                            url = this.MainFrameControl.CurrentSite.CurrentSiteNavigationPath.Replace("http://", "https://");
                        }
                    }
                    else
                    {
                        url = "https://" + this.MainFrameControl.CurrentSite.CurrentSiteNavigationPath;
                    }
                    Process.Start(url + "/mobile/domain/upgrade/initiate");
                }
                else if (ConnectorHelper.mstrResult.ToUpper() == "NO")
                {
                    // The "NO" answer opens the premium feature window. Any other answer does
                    // nothing beyond marking the event handled.
                    this.MainFrameControl.OpenPremiumFeatureWindow("");
                }
                // Marks the bubbling button-up event handled, so a control-level handler for the
                // same event that does not ask for handled events will skip this click.
                e.Handled = true;
            }
            catch (Exception exception)
            {
                Helper.WriteToLogFile("gridclose_MouseLeftButtonUp" + exception.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Works out which banner was clicked from Promotionalcount - 1. For example, a counter of
        /// 2 means slot 1 is on screen.
        /// </summary>
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Slot 0 opens the upgrade page only when the site path is non-empty. Unlike the
                // close handler, a path that already starts with "http" is used unchanged. The
                // analytics event is logged only when the page is opened.
                if ((this.Promotionalcount - 1) == 0)
                {
                    if ((this.MainFrameControl.CurrentSite.CurrentSiteNavigationPath != null) && (this.MainFrameControl.CurrentSite.CurrentSiteNavigationPath != string.Empty))
                    {
                        string url = string.Empty;
                        if (this.MainFrameControl.CurrentSite.CurrentSiteNavigationPath.StartsWith("http"))
                        {
                            url = this.MainFrameControl.CurrentSite.CurrentSiteNavigationPath;
                        }
                        else
                        {
                            url = "https://" + this.MainFrameControl.CurrentSite.CurrentSiteNavigationPath;
                        }
                        Process.Start(url + "/mobile/domain/upgrade/initiate");
                        GoogleAnalyticsLogger.LogEvent("Global Actions", "Promotional Ads Clicked - OC Premium", null, null);
                    }
                }
                else if ((this.Promotionalcount - 1) == 1)
                {
                    // Slots 1 and 2 open fixed addresses and then log a matching analytics event.
                    Process.Start("http://www.screencapture.example");
                    GoogleAnalyticsLogger.LogEvent("Global Actions", "Promotional Ads Clicked - www.screencapture.example", null, null);
                }
                else if ((this.Promotionalcount - 1) == 2)
                {
                    Process.Start("http://www.fenrodor.com");
                    GoogleAnalyticsLogger.LogEvent("Global Actions", "Promotional Ads Clicked - www.FenroDor.com", null, null);
                }
                // Marked handled even when no slot matched, such as after StopPromotionalAds.
                e.Handled = true;
            }
            catch (Exception exception)
            {
                Helper.WriteToLogFile("UserControl_MouseLeftButtonUp" + exception.Message, LoggingLevel.ERROR, null, true);
            }
        }
    }
}
