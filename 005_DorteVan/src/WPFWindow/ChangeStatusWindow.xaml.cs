/*
 * Lets the user edit a free-text custom status and passes it to the main frame. The constructor
 * pre-fills the box with the current status and puts the caret at the end. Each text change strips
 * characters outside an allowed set and updates the remaining-characters label. Submitting rejects
 * four reserved status words, sends changed text to MainFrame.SetCustomStatus and closes the
 * window, and does nothing when the text is unchanged.
 */
using SeldaTra;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for ChangeStatusWindow.xaml
    /// </summary>
    public partial class ChangeStatusWindow : Window
    {
        #region Variable

        MainFrame MainFrameControl;
        private string CurrentStatus = string.Empty;
        private System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// A missing configuration value counts as enabled.
        /// </summary>
        public bool IsSpellCheckEnabled => SeldaTra.DocUserConfig.document.IsSpellCheckEnabled ?? true;
        #endregion

        #region Constructor
        public ChangeStatusWindow(string CurrentStatus, MainFrame MainFrameControl)
        {
            InitializeComponent();
            refreshResourceBundleUI();
            this.MainFrameControl = MainFrameControl;
            this.CurrentStatus = CurrentStatus;
            ChatTextBox.Text = CurrentStatus;
            ChatTextBox.CaretIndex = ChatTextBox.Text.Length;
            SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
            // With the window as its own DataContext, bindings in its markup resolve against this
            // window's public properties.
            this.DataContext = this;
        }
        #endregion


        #region UI Control Event
        private void btnchangeStatus_MouseEnter(object sender, MouseEventArgs e)
        {
            btnchangeStatus.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#FF15ADE2");
        }

        private void btnchangeStatus_MouseLeave(object sender, MouseEventArgs e)
        {
            btnchangeStatus.Foreground = new SolidColorBrush(Colors.White);
        }

        private void btnchangeStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The reserved words are compared exactly and case-sensitively, so "online" is
                // accepted as a custom status.
                if (ChatTextBox.Text == "Offline" || ChatTextBox.Text == "Idle" || ChatTextBox.Text == "Online" || ChatTextBox.Text == "Online On Mobile")
                {
                    String Message = String.Format("{0} is a reserved word. Please enter a different custom status.", ChatTextBox.Text);
                    ConnectorHelper.ShowMessage(Message, "Warning", "OK", "Exclamation", this);
                }
                else if (CurrentStatus != ChatTextBox.Text)
                {
                    MainFrameControl.SetCustomStatus(ChatTextBox.Text);
                    this.Close();
                    GoogleAnalyticsLogger.LogEvent("Profile Updated", "Custom status changed", ChatTextBox.Text);
                }
            }
            catch (Exception ex)
            {
                // Any failure is only written to the log at debug level, prefixed with the handler
                // name, and the user sees no message.
                Helper.WriteToLogFile("btnchangeStatus_Click" + ex.Message, LoggingLevel.debug);
            }
        }

        private void ChatTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ChatTextBox.Foreground = new SolidColorBrush(Colors.Black);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ChatTextBox.Focus();
        }

        private void ChatTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This is a negated class, so every character other than ASCII letters, digits, space
            // and the listed punctuation is removed. For example, "Hi€" becomes "Hi".
            string pattern = @"[^0-9a-zA-Z ~`!@#$%^&*()+=|\\{}':;.,<>/?[\]""_-]";
            var myTextbox = (TextBox)sender;
            var start = myTextbox.SelectionStart;
            myTextbox.Text = Regex.Replace(myTextbox.Text, pattern, "");
            // The caret position taken before the replace is restored, because setting Text would
            // otherwise move it.
            myTextbox.SelectionStart = start;
            // For example, a MaxLength of 50 with "Hi" shows 48.
            lblCharacterRemaining.Content = (myTextbox.MaxLength - myTextbox.Text.Length);
        }
        #endregion

        #region GlobResource UI
        public void refreshResourceBundleUI()
        {
            // This is called in the constructor after InitializeComponent, because the named
            // button must already exist.
            btnchangeStatus.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }
        #endregion
    }
}
