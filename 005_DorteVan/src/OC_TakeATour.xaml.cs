/*
 * Runs a window that rotates through five preview images and offers an email box that leads to
 * sign-up, plus a route to login. A DispatcherTimer advances previewNo every six seconds.
 * ShowPreview then fades the matching image in and the other four out, and ChangeEllipseColor
 * highlights the matching dot. Clicking a dot sets previewNo directly and restarts the timer.
 * Instance hands out one shared window, cleared again when it closes. Sign-up and login both close
 * this window and then drive the login control reached through MainControl, which must be set
 * before either does anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using SeldaTra;
using System.Text.RegularExpressions;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for OC_TakeATour.xaml
    /// </summary>
    public partial class OC_TakeATour : Window
    {
        /// <summary>
        /// Recreated by InitializedTimer and set to null on unload; each tick calls
        /// timerImageChange_Tick.
        /// </summary>
        DispatcherTimer timerImageChange;
        /// <summary>
        /// Backing field for Instance; the Closed handler sets it back to null.
        /// </summary>
        static OC_TakeATour instance = null;

        /// <summary>
        /// Host window used for sign-up, login and on closing; nothing here assigns it, so whoever
        /// creates the window must set it.
        /// </summary>
        public MainWindow MainControl { get; set; }

        /// <summary>
        /// Lazily creates the window on first access and returns the same one until it closes; a
        /// closed WPF window cannot be shown again, so the reset in OC_TakeATour_Closed lets the
        /// next access build a new one.
        /// </summary>
        public static OC_TakeATour Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OC_TakeATour();
                }
                return instance;
            }
        }

        /// <summary>
        /// Current preview, kept in 1..totalPreviews by the tick handler; 1 matches imgFirst and
        /// ellipse1.
        /// </summary>
        int previewNo = 1;
        /// <summary>
        /// The tick wraps at this value, but ShowPreview and ChangeEllipseColor only have cases 1
        /// to 5, so changing it also means adding cases there.
        /// </summary>
        int totalPreviews = 5;

        public OC_TakeATour()
        {
            InitializeComponent();

            //-- clone the animation so that any storyboard do not get overwrite.
            Storyboard fadeOut = (this.Resources["FadeOutFast"] as Storyboard).Clone();
            // Hides images two to five at once with the fast fade so only imgFirst is visible when
            // the window opens; Begin with a target animates that element.
            fadeOut.Begin(imgSecond);
            fadeOut.Begin(imgThird);
            fadeOut.Begin(imgFour);
            fadeOut.Begin(imgFive);

            // Starts the six-second rotation; the first tick moves to preview 2.
            InitializedTimer();
            this.Closed += OC_TakeATour_Closed;

            // Puts the caret in the email box without selecting its text.
            txtEmail.Focus();
            txtEmail.SelectionLength = 0;
            // Highlights dot 1 to match the initial previewNo.
            ChangeEllipseColor();

            // Clears showTour in the user document config and saves it straight away, so this
            // happens as soon as the window is constructed, whether or not it is ever shown.
            DocUserConfig.document.showTour = false;
            DocUserConfig.SaveUserDocumentConfig();
        }

        /// <summary>
        /// Paints the dot for previewNo in the highlight colour and the other four gray; a
        /// previewNo outside 1..5 leaves every fill as it was.
        /// </summary>
        private void ChangeEllipseColor()
        {
            switch (previewNo)
            {
                case 1:
                    ellipse1.Fill = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF2F0072"));
                    ellipse2.Fill = Brushes.Gray;
                    ellipse3.Fill = Brushes.Gray;
                    ellipse4.Fill = Brushes.Gray;
                    ellipse5.Fill = Brushes.Gray;

                    break;
                case 2:
                    ellipse2.Fill = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF2F0072"));
                    ellipse1.Fill = Brushes.Gray;
                    ellipse3.Fill = Brushes.Gray;
                    ellipse4.Fill = Brushes.Gray;
                    ellipse5.Fill = Brushes.Gray;
                    break;
                case 3:
                    ellipse3.Fill = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF2F0072"));
                    ellipse2.Fill = Brushes.Gray;
                    ellipse1.Fill = Brushes.Gray;
                    ellipse4.Fill = Brushes.Gray;
                    ellipse5.Fill = Brushes.Gray;
                    break;
                case 4:
                    ellipse4.Fill = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF2F0072"));
                    ellipse5.Fill = Brushes.Gray;
                    ellipse2.Fill = Brushes.Gray;
                    ellipse3.Fill = Brushes.Gray;
                    ellipse1.Fill = Brushes.Gray;
                    break;
                case 5:
                    ellipse5.Fill = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF2F0072"));
                    ellipse4.Fill = Brushes.Gray;
                    ellipse2.Fill = Brushes.Gray;
                    ellipse3.Fill = Brushes.Gray;
                    ellipse1.Fill = Brushes.Gray;
                    break;
            }
        }

        private void OC_TakeATour_Closed(object sender, System.EventArgs e)
        {
            instance = null;
        }

        /// <summary>
        /// Stops and unhooks any existing timer before creating a new one. Calling it again, as a
        /// dot click does, therefore restarts the six-second countdown instead of leaving two
        /// timers firing the tick handler.
        /// </summary>
        private void InitializedTimer()
        {
            if (timerImageChange != null)
            {
                this.timerImageChange.Stop();
                this.timerImageChange.Tick -= timerImageChange_Tick;
                this.timerImageChange = null;
            }

            timerImageChange = new DispatcherTimer();
            // Hours, minutes, seconds: one tick every 6 seconds.
            timerImageChange.Interval = new TimeSpan(0, 0, 6);
            timerImageChange.Tick += timerImageChange_Tick;
            // Setting IsEnabled to true starts the timer.
            timerImageChange.IsEnabled = true;
        }

        private void timerImageChange_Tick(object sender, EventArgs e)
        {

            // Advances and wraps: with totalPreviews 5, previewNo 4 becomes 5 and 5 becomes 1.
            if (previewNo < totalPreviews)
            {
                previewNo++;
            }
            else
            {
                previewNo = 1;
            }


            ShowPreview();
        }

        /// <summary>
        /// Fades in the image for previewNo and fades out the other four, then updates the dots; a
        /// previewNo outside 1..5 animates nothing but still calls ChangeEllipseColor.
        /// </summary>
        private void ShowPreview()
        {
            switch (previewNo)
            {

                case 1:
                    {
                        //--clone the storyboard to avoid the interference while rending the animation between two different storyboard.
                        Storyboard fadeOut = (this.Resources["FadeOut"] as Storyboard).Clone();
                        fadeOut.Begin(imgSecond);
                        fadeOut.Begin(imgThird);
                        fadeOut.Begin(imgFour);
                        fadeOut.Begin(imgFive);

                        // FadeIn is taken from the resources without cloning, so the same instance
                        // is reused on every call.
                        Storyboard fadeIn = this.Resources["FadeIn"] as Storyboard;
                        fadeIn.Begin(imgFirst);
                        break;
                    }
                case 2:
                    {
                        Storyboard fadeOut = (this.Resources["FadeOut"] as Storyboard).Clone();
                        fadeOut.Begin(imgFirst);
                        fadeOut.Begin(imgThird);
                        fadeOut.Begin(imgFour);
                        fadeOut.Begin(imgFive);

                        Storyboard fadeIn = this.Resources["FadeIn"] as Storyboard;
                        fadeIn.Begin(imgSecond);
                        break;
                    }
                case 3:
                    {
                        Storyboard fadeOut = (this.Resources["FadeOut"] as Storyboard).Clone();
                        fadeOut.Begin(imgFour);
                        fadeOut.Begin(imgFirst);
                        fadeOut.Begin(imgSecond);
                        fadeOut.Begin(imgFive);

                        Storyboard fadeIn = this.Resources["FadeIn"] as Storyboard;
                        fadeIn.Begin(imgThird);
                        break;
                    }
                case 4:
                    {
                        Storyboard fadeOut = (this.Resources["FadeOut"] as Storyboard).Clone();
                        fadeOut.Begin(imgThird);
                        fadeOut.Begin(imgFirst);
                        fadeOut.Begin(imgSecond);
                        fadeOut.Begin(imgFive);

                        Storyboard fadeIn = this.Resources["FadeIn"] as Storyboard;
                        fadeIn.Begin(imgFour);
                        break;
                    }
                case 5:
                    {
                        Storyboard fadeOut = (this.Resources["FadeOut"] as Storyboard).Clone();
                        fadeOut.Begin(imgThird);
                        fadeOut.Begin(imgFirst);
                        fadeOut.Begin(imgSecond);
                        fadeOut.Begin(imgFour);

                        Storyboard fadeIn = this.Resources["FadeIn"] as Storyboard;
                        fadeIn.Begin(imgFive);
                        break;
                    }
            }

            ChangeEllipseColor();

        }

        /// <summary>
        /// Stops the timer when the window unloads so it no longer ticks; InitializedTimer checks
        /// for null, so a later call just creates a new timer.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            timerImageChange.IsEnabled = false;
            timerImageChange.Stop();
            timerImageChange = null;
        }

        /// <summary>
        /// Trims the box, then requires non-empty text that is not the gray placeholder and that
        /// matches the email pattern before moving to sign-up; each failing check shows an error
        /// message box instead.
        /// </summary>
        private void GoToSignUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtEmail.Text = txtEmail.Text.Trim();
                // Gray foreground marks text the user has not typed; txtEmail_KeyDown clears it
                // and turns it black on the first key or click.
                if (txtEmail.Text.Length > 0 && txtEmail.Foreground != Brushes.Gray)
                {
                    if (Regex.IsMatch(txtEmail.Text, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
                    {
                        ShowSignUpScreen();
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Please enter your valid Email ID.", "FenroDor for Windows", "OK", "Error", this, "", false, false);
                    }
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please enter your Email ID.", "FenroDor for Windows", "OK", "Error", this, "", false, false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged at Warning level; the user is shown nothing.
                Helper.WriteToLogFile("GoToSignUp_Click" + ex.Message, LoggingLevel.Warning, null, true);
            }
        }

        /// <summary>
        /// Does nothing unless every link from MainControl down to oC_UC_Login exists. Otherwise it
        /// closes this window, passes the typed email to the sign-up view, and restores and
        /// activates the main window.
        /// </summary>
        private void ShowSignUpScreen()
        {
            try
            {
                if (MainControl != null && MainControl.MainFrameControl != null && MainControl.MainFrameControl.loginUserControl != null && MainControl.MainFrameControl.loginUserControl.oC_UC_Login != null)
                {
                    // Close raises Window_Closing, which calls mnuOpen_Click_1 on MainControl
                    // before the sign-up view is shown; txtEmail.Text is still read afterwards.
                    this.Close();
                    MainControl.MainFrameControl.loginUserControl.oC_UC_Login.ShowSignUpWithEmail(txtEmail.Text);
                    MainControl.WindowState = WindowState.Normal;
                    MainControl.Activate();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowSignUpScreen" + ex.Message, LoggingLevel.Warning, null, true);
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Enter anywhere in the window runs the same validation as the button; that
                    // handler ignores its arguments, so nulls are passed.
                    GoToSignUp_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_KeyDown" + ex.Message, LoggingLevel.Warning, null, true);
            }
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            ShowLoginScreen();
        }

        /// <summary>
        /// Same null-chain check as ShowSignUpScreen, but here the main window is neither restored
        /// nor activated.
        /// </summary>
        private void ShowLoginScreen()
        {
            try
            {
                if (MainControl != null && MainControl.MainFrameControl != null && MainControl.MainFrameControl.loginUserControl != null && MainControl.MainFrameControl.loginUserControl.oC_UC_Login != null)
                {
                    this.Close();
                    MainControl.MainFrameControl.loginUserControl.oC_UC_Login.ShowLogin();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowLoginScreen" + ex.Message, LoggingLevel.Warning, null, true);
            }
        }

        /// <summary>
        /// Runs on every close, including the ones inside ShowSignUpScreen and ShowLoginScreen; any
        /// exception from the call is logged and the close goes ahead, since Cancel is never set.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                this.MainControl.mnuOpen_Click_1(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Tour Window_Closing" + ex.Message, LoggingLevel.Warning, null, true);
            }
        }

        /// <summary>
        /// Clears placeholder text on first input; once the foreground is black this does nothing,
        /// so typed text is never wiped.
        /// </summary>
        private void txtEmail_KeyDown(object sender, KeyEventArgs e)
        {
            if (txtEmail.Foreground == Brushes.Gray)
            {
                txtEmail.Text = "";
                txtEmail.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Shared handler for all five dots, chosen by the sender's Name; an unrecognised name
        /// keeps previewNo. Restarting the timer before showing gives the chosen preview a full six
        /// seconds before auto-advance.
        /// </summary>
        private void ellipse1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            if (ellipse != null)
            {
                switch (ellipse.Name)
                {
                    case "ellipse1":
                        previewNo = 1;
                        break;
                    case "ellipse2":
                        previewNo = 2;
                        break;
                    case "ellipse3":
                        previewNo = 3;
                        break;
                    case "ellipse4":
                        previewNo = 4;
                        break;
                    case "ellipse5":
                        previewNo = 5;
                        break;
                }

                InitializedTimer();
                ShowPreview();
            }
        }

        /// <summary>
        /// Mouse clicks reuse the key handler to clear the placeholder; it reads neither argument.
        /// </summary>
        private void txtEmail_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            txtEmail_KeyDown(null, null);
        }

        private void txtEmail_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtEmail_KeyDown(null, null);
        }
    }
}
