/*
 * Shows a modal MessageWindow through two static methods and copies the user's answer into static
 * fields, which callers read after the call returns. Each call builds a new window and attaches it
 * to the given parent. With no parent, it hands the window to Helper.CreateModalDialog instead. It
 * then fills the window through Show and blocks on ShowDialog. Exceptions are logged rather than
 * thrown.
 */
#region NameSpaces

using System;
using System.Windows;

#endregion

namespace SeldaTra
{
    /// <summary>
    /// Shows modal message windows and keeps the result the user chose.
    /// </summary>
    public class ConnectorHelper
    {
        /// <summary>
        /// Shared across calls and holds lstrMsgResult from the last window that closed.
        /// ShowMessage does not clear it, so a failed ShowMessage leaves the earlier answer here.
        /// </summary>
        public static string mstrResult = string.Empty;
        public static bool DeleteConfirmationMessagePreferenceResult { get; set; }
        public static bool previousMessageOpen = false;
        public static bool previousUpgradeMessageOpen = false;

        public static void ShowMessage(string pstrMessage, string pstrWindowTitle, string pstrButtonCaption, string pstrImagePath, Window pobjParentWindow = null, string ContentTile = "", bool displayPreferanceDeleteMessageConfirmation = false, bool isTopMost = false)
        {
            try
            {
                MessageWindow lobjMessageWindow = new MessageWindow();
                lobjMessageWindow.ShowInTaskbar = false;
                if (pobjParentWindow != null)
                {
                    lobjMessageWindow.Owner = pobjParentWindow;
                }
                else
                {
                    // The inner catch lets the message still appear without an owner if
                    // CreateModalDialog fails.
                    try
                    {
                        Helper.CreateModalDialog(lobjMessageWindow);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ConnectorHelper.cs - ShowMessage::" + ex.Message, LoggingLevel.Errors);
                    }

                }
                if (isTopMost)
                {
                    lobjMessageWindow.Topmost = true;
                }
                lobjMessageWindow.Show(pstrMessage, pstrWindowTitle, pstrButtonCaption, pstrImagePath, ContentTile, displayPreferanceDeleteMessageConfirmation);
                lobjMessageWindow.Topmost = true;
                // ShowDialog blocks until the window closes, so the reads below see the state the
                // user left.
                lobjMessageWindow.ShowDialog();
                lobjMessageWindow.Focus();
                lobjMessageWindow.Activate();
                mstrResult = lobjMessageWindow.lstrMsgResult;
                // IsChecked is a nullable bool, and null counts as false.
                ConnectorHelper.DeleteConfirmationMessagePreferenceResult = lobjMessageWindow.chkDeleteMessageConfirmation.IsChecked ?? false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowMessage Ex_" + ex.Message, LoggingLevel.Errors);
            }
        }

        public static void ShowDeleteMessage(string pstrMessage, string pstrWindowTitle, string pstrButtonCaption, string pstrImagePath, Window pobjParentWindow)
        {
            try
            {
                // Cleared first, so a failure before the read below leaves an empty result rather
                // than an earlier answer.
                mstrResult = string.Empty;
                MessageWindow lobjMessageWindow = new MessageWindow();
                lobjMessageWindow.ShowInTaskbar = false;
                if (pobjParentWindow != null)
                {
                    lobjMessageWindow.Owner = pobjParentWindow;
                }
                else
                {
                    // Unlike ShowMessage, a failure here reaches the outer catch and no window is
                    // shown.
                    Helper.CreateModalDialog(lobjMessageWindow);
                }
                // The delete-confirmation grid is made visible before Show fills the window.
                lobjMessageWindow.DeleteConfirmationGrid.Visibility = Visibility.Visible;
                lobjMessageWindow.Show(pstrMessage, pstrWindowTitle, pstrButtonCaption, pstrImagePath, "", false);
                lobjMessageWindow.ShowDialog();
                lobjMessageWindow.Focus();
                mstrResult = lobjMessageWindow.lstrMsgResult.ToString();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowDeleteMessage " + ex.Message, LoggingLevel.Errors);
            }
        }
    }
}
