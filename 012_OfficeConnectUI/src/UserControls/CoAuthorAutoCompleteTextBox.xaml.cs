/*
 * Text box control that suggests users while the user types. Each text change sends the text to
 * Connector.SearchUsers, using the site URL and cookies of UC_ExpanderControl's OfficeDoc. It
 * fills the expander's lbSuggestion list with one item per row of the "Users" table and opens its
 * UserListPopup. Empty text closes the popup instead. Separately, StartTimerJob runs a 500 ms
 * DispatcherTimer that reloads the ldtUserList field through GetUSerList. UC_ExpanderControl must
 * be assigned before typing or key presses reach this control.
 */
using SeldaTra;
using OfficeConnectUI.MSOffice;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace OfficeConnectUI.UserControls
{
    public partial class CoAuthorAutoCompleteTextBox : UserControl
    {
        List<string> nameList = new List<string>();
        /// <summary>
        /// Filled only by the timer tick; txtAuto_TextChanged declares a local of the same name and
        /// leaves this field untouched.
        /// </summary>
        DataTable ldtUserList = new DataTable();
        /// <summary>
        /// Owner of the suggestion list, the popup and the OfficeDoc used for searching; other
        /// members read from it without a null check.
        /// </summary>
        public UC_Expander UC_ExpanderControl
        {
            get;
            set;
        }

        /// <summary>
        /// Stays null until StartTimerJob runs; each call to StartTimerJob builds a new timer and
        /// does not stop an earlier one.
        /// </summary>
        DispatcherTimer mobjSearchListTimer = null;

        public bool lblnCheckStatus = false;

        public CoAuthorAutoCompleteTextBox()
        {
            InitializeComponent();
        }
        /// <summary>
        /// CoAuthor UserControl loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Enter the text change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtAuto_TextChanged(object sender, TextChangedEventArgs e)
        {
            Connector mobjConnector = null;
            DataSet mObjDataSet = new DataSet();
            DataTable ldtUserList = new DataTable();
            List<string> lstTest = new List<string>();
            Dictionary<string, int> ldctNameId = new Dictionary<string, int>();
            string last = txtAuto.Text;
            try
            {
                // Empty text means nothing to search, so the popup is closed and the list hidden.
                if (!txtAuto.Text.Equals(""))
                {
                    mobjConnector = new Connector(UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.URL);

                    mObjDataSet = mobjConnector.SearchUsers(txtAuto.Text, UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.Cookies); 
                    ldtUserList = mObjDataSet.Tables["Users"];

                    // When the response has no "Users" table, the suggestions from the previous
                    // text are kept as they are.
                    if (ldtUserList != null)
                    {
                        // Clearing first drops suggestions that matched the earlier text before
                        // the new results are added.
                        UC_ExpanderControl.lbSuggestion.Items.Clear();
                            ListBoxItem mobjListItem = null;
                            for (int intRow = 0; intRow < ldtUserList.Rows.Count; intRow++)
                            {
                                mobjListItem = new ListBoxItem();
                                mobjListItem.Content = ldtUserList.Rows[intRow]["name"];
                                // The user's id travels in DataContext, so code reading a selected
                                // item can get the id without parsing the displayed name.
                                mobjListItem.DataContext = Convert.ToInt32(ldtUserList.Rows[intRow]["id"]);
                                // FindResource throws if the style key is not found; the catch
                                // below then logs it, leaving the list partly filled.
                                mobjListItem.Style = (Style)FindResource("ListBoxItemStyleAllItemsAutoFilltextBox");
                                UC_ExpanderControl.lbSuggestion.Items.Add(mobjListItem);
                                // Set inside the loop, so the popup opens only when at least one
                                // user was returned; an empty result clears the list but leaves
                                // the popup state unchanged.
                                UC_ExpanderControl.UserListPopup.IsOpen = true;
                                UC_ExpanderControl.lbSuggestion.Visibility = Visibility.Visible;
                            }
                    }                     
                }

                else
                {
                    SetPopUpAndListBox();
                }

            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("UCCoAutoCompleteTextBox.cs -  txtAuto_TextChanged " + objException.Message, LoggingLevel.INFORMATION, null, true);

            }
        }

        /// <summary>
        /// Closes the popup, hides the list and drops any bound ItemsSource; also called from
        /// outside when suggestions must go away.
        /// </summary>
        public void SetPopUpAndListBox()
        {
            UC_ExpanderControl.UserListPopup.IsOpen = false;
            UC_ExpanderControl.lbSuggestion.Visibility = Visibility.Collapsed;
            UC_ExpanderControl.lbSuggestion.ItemsSource = null;
        }

        /// <summary>
        /// Get USerList
        /// </summary>
        /// <returns></returns>
        public DataTable GetUSerList()
        {
            
            Connector mobjConnector = null;
            DataTable mobjProperties = new DataTable();
            DataSet mObjDataSet = new DataSet();
            try
            {
                if (txtAuto.Text != string.Empty)
                {
                    mobjConnector = new Connector(UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.URL);
                    mObjDataSet = mobjConnector.SearchUsers(txtAuto.Text, UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.Cookies);
                    mobjProperties.Clear();
                  
                    mobjProperties = mObjDataSet.Tables["Users"];
                }
            }
            catch (Exception)
            {
                mobjProperties = null;
            }
            return mobjProperties;
        }
        /// <summary>
        /// Start Timer job
        /// </summary>
        public void StartTimerJob()
        {
            // A failure while creating or starting the timer is only logged, so no periodic
            // refresh happens.
            try
            {
                mobjSearchListTimer = new DispatcherTimer();
                mobjSearchListTimer.Tick += new EventHandler(mobjSearchListTimer_Tick);
                mobjSearchListTimer.Interval = TimeSpan.FromMilliseconds(500);
                mobjSearchListTimer.Start();
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("UCCoAutoCompleteTextBox.cs -  StartTimerJob " + objException.Message, LoggingLevel.INFORMATION, null, true);
            }
        }
       /// <summary>
        /// Get User List
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        public void mobjSearchListTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("OfficeDocument.cs -  mobjSearchListTimer_Tick", LoggingLevel.DEBUG);
            string strError = string.Empty;
            try
            {
                // Only non-empty text triggers a refetch; otherwise the tick just rearms the
                // timer.
                if (txtAuto.Text != string.Empty)
                {
                    if (ldtUserList != null)
                    {
                        ldtUserList.Clear();
                    }
                            ldtUserList = GetUSerList();
                }
                mobjSearchListTimer.Start();
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("UCCoAutoCompleteTextBox.cs -  mobjTimer_Tick " + objException.Message, LoggingLevel.INFORMATION, null, true);
            }
        } 

        /// <summary>
        /// Clearing the text here raises txtAuto_TextChanged, which takes the empty branch and
        /// closes the popup.
        /// </summary>
        private void txtAuto_GotFocus(object sender, RoutedEventArgs e)
        {
          
            txtAuto.Text = string.Empty;
        }

        /// <summary>
        /// Writing the placeholder also raises txtAuto_TextChanged, this time with non-empty text.
        /// </summary>
        private void txtAuto_LostFocus(object sender, RoutedEventArgs e)
        {
        
            txtAuto.Text = "Enter name or email address";
          
        }

        private void txtAuto_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// To track down arrow key, so that keyboard focus is moved to the listbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtAuto_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            
            // The check reads the live key state rather than e.Key; only when suggestions exist
            // does focus move into the list, so arrow keys then move through the items.
            if (Keyboard.IsKeyDown(Key.Down) && UC_ExpanderControl.lbSuggestion.Items.Count > 0)
            {
                UC_ExpanderControl.UserListPopup.IsOpen = true;
                UC_ExpanderControl.lbSuggestion.Focus();
            }
        }
    }
}
