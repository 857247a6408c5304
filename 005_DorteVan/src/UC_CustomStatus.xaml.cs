/*
 * Shows the signed-in user's custom status as a clickable label that opens a popup editor. Closing
 * the popup saves the edited text through MainFrameControl.SetCustomStatus and into the shared
 * SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT, unless Escape closed it. The label shows the status in
 * quotes, or bare when Profile is true. The editor strips characters outside a fixed allowed set
 * and counts the characters left.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_CustomStatus.xaml
    /// </summary>
    public partial class UC_CustomStatus : UserControl
    {
        private MainFrame mobjMainFrameControl;
        /// <summary>
        /// When true, the label shows the status without surrounding quotes.
        /// </summary>
        public bool Profile = false;

        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }


        public UC_CustomStatus()
        {
            this.InitializeComponent();
        }

        private void LoggedInUserCustomStatus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            popup.IsOpen = true;
            statusTxtbox.Focus();
            // Puts the caret at the end of the existing text.
            this.statusTxtbox.SelectionStart = statusTxtbox.Text.Length + 1;
            MoveCursor();
        }

        /// <summary>
        /// Applies the popup text to the label. The first test passes only when the trimmed box is
        /// empty and the shared status equals the untrimmed box text, for example both empty; the
        /// placeholder is then restored. Otherwise the text is saved only when isSaveFlag is set
        /// and the text differs from the label with its quotes removed. The label is then redrawn
        /// from the shared value.
        /// </summary>
        private void NewMethod(bool isSaveFlag)
        {
            if (statusTxtbox.Text.Trim().Length == 0 && statusTxtbox.Text.ToUpper() == SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT.ToUpper())
            {
                LoggedInUserCustomStatus.Text = "\"Click to set your custom status\"";
                return;
            }
            // Trims only quote characters, so a label shown as "away" compares as away.
            string prevText = LoggedInUserCustomStatus.Text.Trim(new Char[] { '"' });
            if (isSaveFlag && statusTxtbox.Text.ToString() != prevText)
            {
                LoggedInUserCustomStatus.Text = statusTxtbox.Text;
                this.MainFrameControl.SetCustomStatus(LoggedInUserCustomStatus.Text.Trim());
                SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT = LoggedInUserCustomStatus.Text.Trim();
            }
            // A null or empty status is shown as it is, without quotes.
            if (!string.IsNullOrEmpty(SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT))
            {
                if (!Profile)
                    LoggedInUserCustomStatus.Text = String.Format("\"{0}\"", SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT);
                else
                    LoggedInUserCustomStatus.Text = SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT;
            }
            else
                LoggedInUserCustomStatus.Text = SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT;
            // Drops keyboard focus so the editor no longer takes typing.
            Keyboard.ClearFocus();
        }

        private Boolean escapeButtonPressed = false;
        private void LoggedInUserCustomStatus_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                // Escape sets this flag, so closing the popup with it skips saving; Return,
                // Set Status and clicking outside save.
                if (e.Key == Key.Escape)
                    escapeButtonPressed = true;
                popup.IsOpen = false;
            }
        }

        private void popup_Opened(object sender, EventArgs e)
        {
            // The placeholder label opens an empty editor. Otherwise the editor starts from the
            // shared stored status, not from the label text.
            if (LoggedInUserCustomStatus.Text.Equals("\"Click to set your custom status\""))
                statusTxtbox.Text = "";
            else
                statusTxtbox.Text = SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT;
        }

        private void popup_Closed(object sender, EventArgs e)
        {
            // The flag is cleared here so the next close saves again.
            if (!escapeButtonPressed)
            {
                NewMethod(true);
            }
            else
                escapeButtonPressed = false;
        }

        internal void SetProfileSettings()
        {
            LoggedInUserCustomStatus.MinWidth = 0;
        }

        private void popupbtnSetStatus_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;
        }

        private void popupbtnSetStatus_MouseEnter(object sender, MouseEventArgs e)
        {
            popupbtnSetStatus.Foreground = Brushes.Black;
        }

        private void popupbtnSetStatus_MouseLeave(object sender, MouseEventArgs e)
        {
            popupbtnSetStatus.Foreground = Brushes.White;
        }

        private void statusTxtbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Removes every character outside ASCII letters, digits, space and the listed
            // punctuation, so accented letters, tabs and emoji are dropped. Setting Text here
            // raises TextChanged again, and that pass finds nothing left to remove.
            var regexItem = new Regex("[^0-9a-zA-Z ~`!@#$%^&*()+=|\\\\{}':;.,<>/?[\\]\\\"_-]");
            TextBox tb = (TextBox)sender;
            int cursor = tb.SelectionStart;
            tb.Text = regexItem.Replace(tb.Text, "");
            // Restores the old caret index. The index does not account for characters just removed
            // before it.
            tb.SelectionStart = cursor;
            if (lblCharacterRemaining != null)
            {
                // With MaxLength 100 and 37 characters, this shows 63. The null check covers the
                // event firing while the XAML is still loading, before the label exists.
                lblCharacterRemaining.Content = (tb.MaxLength - tb.Text.Length).ToString();
            }
        }

        private void MoveCursor()
        {
            try
            {
                int x, y;
                // Moves the mouse pointer 50 pixels right and 50 pixels down in screen coordinates
                // through Windows Forms. Any failure is ignored.
                x = System.Windows.Forms.Cursor.Position.X + 50;
                y = System.Windows.Forms.Cursor.Position.Y + 50;
                System.Windows.Forms.Cursor.Position = new System.Drawing.Point(x, y);
            }
            catch (Exception)
            {
            }
        }

    }
}
