/*
 * Lets the user build a list of colleagues and start a huddle with them. Picked colleagues appear
 * as ComposeTeamControl chips in colleagueListBox, always inserted before its last item, which
 * holds the ColleagueSearch autocomplete box. Candidates sit in temmembersrlist, the
 * autocomplete's ItemsSource, and each item moves between that list and the chips as it is added
 * or removed. Starting a huddle collects the chip IDs with GetUserIDs, runs
 * handleStartHuddleConversation on a worker thread, and that method posts its outcome back through
 * the dispatcher to UpdateUI, which either opens the join URL and closes the window or restores
 * the buttons and shows an error.
 */
using DorteVan.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for AdhocHuddleWindow.xaml
    /// </summary>
    public partial class AdhocHuddleWindow : Window, IDisposable
    {
        /// <summary>
        /// Owning frame; supplies the site URL, the user's primary ID and the colleague master
        /// table, and holds the adhocHuddleWindow reference cleared in Window_Closed.
        /// </summary>
        public MainFrame mainFrameControl;
        /// <summary>
        /// Lookup for text and colours, always read under the "CommonResourceBundle" section here.
        /// </summary>
        public SeldaTra.ResourceBundle resBundle = SeldaTra.ResourceBundle.GetInstance();
        private delegate void DoWorkDelegate();
        /// <summary>
        /// Matches handleStartHuddleConversation so it can be run asynchronously with BeginInvoke.
        /// </summary>
        private delegate void DoWorkTwoArgDelegate(string pstrhuddleName, string pstrUSERIDs, string conversationID, string pConversationScreenName);
        /// <summary>
        /// Matches UpdateUI; the string argument carries the join URL on success and server error
        /// text (or empty) on failure.
        /// </summary>
        private delegate void DoWorkTwoArgUpdateDelegate(Boolean psuccess, string pstrUSERIDs, ConversationData conversation);
        /// <summary>
        /// Constructor
        /// </summary>
        public AdhocHuddleWindow(MainFrame pmainFrameControl)
        {
            InitializeComponent();
            this.mainFrameControl = pmainFrameControl;
            // Must follow InitializeComponent because it sets properties on named controls that
            // only exist after the XAML is loaded.
            refreshResourceBundleUI();
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnStartHuddle_Click(object sender, RoutedEventArgs e)
        {
            #region var declaration
            string strUserIDs = string.Empty;
            String mailIDs = string.Empty;
            int iMemberCount = -1;
            String conversationID = string.Empty;
            String conversatinScreenName = string.Empty;

            string strhuddleName = txtHuddleName.Text;
            #endregion var declaration



            #region fetching memberids or emailids
            // Only strUserIDs is used afterwards; the mail IDs, count, conversation ID and screen
            // name are gathered but do not affect the request.
            GetUserIDs(out strUserIDs, out mailIDs, out iMemberCount, out conversationID, out conversatinScreenName);
            #endregion fetching memberids or emailids

            #region validating the number of huddle members
            if (strUserIDs != string.Empty && strhuddleName != string.Empty)
            {
                // Locks the form while the request runs; the failure branch of UpdateUI re-shows
                // the start button and re-enables cancel, and the success branch closes the
                // window.
                ProgressBar.Visibility = Visibility.Visible;
                btnStartHuddle.Visibility = Visibility.Hidden;
                btnCancel.IsEnabled = false;

                DoWorkTwoArgDelegate _delegate = handleStartHuddleConversation;
                // The worker runs on a thread-pool thread; the callback calls EndInvoke so an
                // exception thrown inside handleStartHuddleConversation surfaces here, where it is
                // logged and UpdateUI is posted with false and an empty string, producing the
                // generic error message.
                _delegate.BeginInvoke(strhuddleName, strUserIDs, conversationID, conversatinScreenName, ar =>
                {
                    try
                    {
                        _delegate.EndInvoke(ar);
                    }
                    catch (Exception huddleEx)
                    {
                        SeldaTra.Helper.WriteToLogFile("handleStartHuddleConversation Ex::" + huddleEx.Message, SeldaTra.LoggingLevel.OPERATIONS, null, true);
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new AdhocHuddleWindow.DoWorkTwoArgUpdateDelegate(UpdateUI), false, string.Empty, null);
                    }
                }, null);
            }
            #endregion validating the number of huddle members
            else if (strhuddleName != string.Empty)
            {
                // Reached when a name was entered but no chip carries a colleague ID.
                string huddleErrorMeg = string.Format("Huddle functionality currently works only for existing {0} users. Please enter a valid existing {0} user.", resBundle.GetString("CommonResourceBundle", "appTitle"));
                SeldaTra.ConnectorHelper.ShowMessage(huddleErrorMeg, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", (Window)this);
            }
            else
            {
                SeldaTra.ConnectorHelper.ShowMessage("Please enter a name for this Huddle.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", (Window)this);
            }
        }
        /// <summary>
        /// Runs off the UI thread, so it touches no controls itself; every path ends by posting
        /// UpdateUI to the window's dispatcher.
        /// </summary>
        private void handleStartHuddleConversation(string pstrhuddleName, string pstrUSERIDs, string conversationID, string pConversationScreenName)
        {
            SeldaTra.Helper.WriteToLogFile("handleStartNewConversation----1 ", SeldaTra.LoggingLevel.INFO, null);
            string strErrorMessage = string.Empty;
            Boolean psuccess = false;
            FenroDorJsonConnector chatConnector = new FenroDorJsonConnector(mainFrameControl.CurrentSite.URL);
            string strNewConversationID = string.Empty;
            // Set on the main frame before the request, whatever its outcome.
            mainFrameControl.removeAddTab = true;
            // Sends the comma-separated colleague IDs and the huddle name after
            // SeldaTra.Helper.SetSpecialCharactersFromString has processed it.
            string stordata = chatConnector.StartHuddleConversation(pstrUSERIDs, SeldaTra.Helper.SetSpecialCharactersFromString(pstrhuddleName));
            if (stordata != string.Empty)
            {
                // The JSON reply is turned into a DataSet whose tables are looked up by name; only
                // the first row of each table is read.
                DataSet jsonSet = chatConnector.GetDataSetFromJSON(stordata);
                // Created up front so the posted UpdateUI call receives a non-null object even
                // when the reply holds no conversation table.
                ConversationData conversation = new ConversationData(string.Empty);
                if (jsonSet.Tables["conversation"] != null)
                {
                    strNewConversationID = jsonSet.Tables["conversation"].Rows[0]["id"].ToString();
                    var strIsGroup = jsonSet.Tables["conversation"].Rows[0]["is_group"].ToString();
                    var other_user_id = string.Empty;
                    // Compared upper-cased, so "False" or "false" both mean a one-to-one chat; any
                    // other value, including empty, is treated as a group chat.
                    if (strIsGroup.ToUpper() == "FALSE")
                    {
                        conversation.type = "chat";
                        // Read only for the one-to-one case and kept in a local.
                        other_user_id = jsonSet.Tables["conversation"].Rows[0]["other_user_id"].ToString();
                    }
                    else
                    {
                        conversation.type = "groupchat";
                    }
                    conversation.id = strNewConversationID;
                    conversation.userName = jsonSet.Tables["conversation"].Rows[0]["name"].ToString();
                    conversation.creator_id = mainFrameControl.CurrentSite.UserPrimaryID;
                    // Success is reported only when a conversation table is present; a reply with
                    // neither a conversation nor an error table falls through with success false
                    // and empty text, which UpdateUI shows as the generic error.
                    psuccess = true;

                    // Despite the variable name, on success this holds the meeting join URL that
                    // UpdateUI opens in the browser.
                    strErrorMessage = jsonSet.Tables["conversation"].Rows[0]["join_meeting_url"].ToString();


                }
                #region error
                else if (jsonSet.Tables.Contains("error"))
                {
                    // Builds the message from the first error row; each column is read only if
                    // present. For example field "name" and message "is too long" give "name is
                    // too long"; with no field the message stands alone.
                    string strErrDesc = string.Empty;
                    if (jsonSet.Tables["error"].Columns.Contains("message"))
                        strErrDesc = jsonSet.Tables["error"].Rows[0]["message"].ToString();
                    string strErrField = string.Empty;
                    if (jsonSet.Tables["error"].Columns.Contains("field"))
                        strErrField = jsonSet.Tables["error"].Rows[0]["field"].ToString();

                    strErrorMessage = strErrDesc;
                    if (strErrField != string.Empty)
                        strErrorMessage = strErrField.Trim() + " " + strErrDesc.Trim();
                }
                #endregion error
                // Marshals the result to the UI thread because UpdateUI changes controls.
                this.Dispatcher.BeginInvoke(System.Windows
                   .Threading.DispatcherPriority.Normal,
                   new AdhocHuddleWindow.DoWorkTwoArgUpdateDelegate(UpdateUI), psuccess, strErrorMessage, conversation);
            }
            else
            {
                // An empty reply string is treated as a failure with no text, so the generic
                // message is shown.
                this.Dispatcher.BeginInvoke(System.Windows
                   .Threading.DispatcherPriority.Normal,
                   new AdhocHuddleWindow.DoWorkTwoArgUpdateDelegate(UpdateUI), false, string.Empty, null);
            }
        }

        /// <summary>
        /// This method is to update UI after the huddle request has completed.
        /// </summary>
        public void UpdateUI(Boolean phuddleSuccess, string pstrHuddleJoiningURL, ConversationData conversation)
        {
            // Runs on the UI thread for both outcomes; the second argument is a join URL when
            // phuddleSuccess is true and an error text otherwise.
            ProgressBar.Visibility = Visibility.Hidden;
            if (phuddleSuccess)
            {
                SeldaTra.Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---12", SeldaTra.LoggingLevel.OPERATIONS, null);

                // Calls the refresh image's click handler directly with null arguments to reload
                // the colleague list.
                mainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);

                // Only a one-to-one conversation opens a chat screen; group huddles go straight to
                // the browser.
                if (conversation.type == "chat")
                {
                    mainFrameControl.DisplayChatScreen(conversation);
                }
                // The suffix is joined with "&", so it is appended as one more query parameter
                // after the URL the server returned.
                SeldaTra.Helper.LaunchURLInDefaultBrowser(pstrHuddleJoiningURL + "&send_join_url=Y");
                ProgressBar.Visibility = Visibility.Hidden;
                this.Close();
            }

            else
            {
                // Restores the controls hidden in btnStartHuddle_Click so the user can retry or
                // cancel.
                btnStartHuddle.Visibility = Visibility.Visible;
                btnCancel.IsEnabled = true;
                // Non-empty text is the server's own error (field plus message) and is shown
                // as-is; empty text means no usable reply or an exception, so the fixed
                // unexpected-error constant is used.
                if (pstrHuddleJoiningURL != string.Empty)
                {
                    SeldaTra.ConnectorHelper.ShowMessage(pstrHuddleJoiningURL, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", (Window)this);
                }
                else
                {
                    SeldaTra.ConnectorHelper.ShowMessage(SeldaTra.Constants.UNEXPECTED_ERROR_MESSAGE, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", (Window)this);
                }
            }
        }
        /// <summary>
        /// Walks the list box items and keeps only ComposeTeamControl entries, so the search box
        /// slot is skipped by the cast. The return value is always empty; results come through the
        /// out parameters.
        /// </summary>
        public string GetUserIDs(out string pstrUserIDs, out string pstrMailIDs, out int pMemberCount, out string pConversationID, out string pconversatinScreenName)
        {
            string wherecondition = string.Empty;
            pstrUserIDs = string.Empty;
            pstrMailIDs = string.Empty;
            pMemberCount = 0;
            pConversationID = string.Empty;
            pconversatinScreenName = string.Empty;
            for (int i = 0; i < colleagueListBox.Items.Count; i++)
            {
                ComposeTeamControl teamControl = colleagueListBox.Items[i] as ComposeTeamControl;

                if (teamControl != null)
                {
                    // The DataContext is the TeamOrFollowersList given to AddTeamControl.
                    TeamOrFollowersList teamItem = teamControl.DataContext as TeamOrFollowersList;

                    // CreateControl sets ID and Name to the same typed address, so equal values
                    // mark an email chip; colleague chips from the candidate list have distinct ID
                    // and name.
                    if (teamItem.ID == teamItem.Name)
                    {
                        // The count includes both email and colleague chips.
                        pMemberCount = pMemberCount + 1;
                        if (pstrMailIDs == string.Empty)
                        {
                            pstrMailIDs = teamItem.ID;
                        }
                        else
                        {
                            pstrMailIDs = pstrMailIDs + "," + teamItem.ID;
                        }
                    }
                    else
                    {
                        pMemberCount = pMemberCount + 1;
                        if (pstrUserIDs == string.Empty)
                        {
                            pstrUserIDs = teamItem.ID;
                        }
                        else
                        {
                            pstrUserIDs = pstrUserIDs + "," + teamItem.ID;
                        }
                    }
                    // Re-evaluated after every chip, so the conversation ID and screen name
                    // survive only if exactly one chip exists in total. For example, chips A then
                    // B: A sets them at count 1, B clears them at count 2.
                    if (pMemberCount == 1)
                    {
                        pConversationID = teamItem.Conversation_ID;
                        pconversatinScreenName = teamItem.Name;
                    }
                    else
                    {
                        pConversationID = string.Empty;
                        pconversatinScreenName = string.Empty;
                    }
                }
            }

            if (pstrMailIDs != string.Empty)
            {
                pstrMailIDs = pstrMailIDs ?? "";
            }


            if (pstrUserIDs != string.Empty)
            {
                pstrUserIDs = pstrUserIDs ?? "";
            }


            return wherecondition;
        }
        #region MISC
        /// <summary>
        /// Item model shared by the dropdown candidates, the chips and their menu items.
        /// hasDefaultPhoto is a string compared upper-cased to "TRUE", and the two visibility
        /// properties hold the strings "Visible" or "Collapsed" set by the placeholder helpers
        /// further down.
        /// </summary>
        public class TeamOrFollowersList : IDisposable
        {
            public string ID { get; set; }
            public string Conversation_ID { get; set; }
            public string ImageFilePath { get; set; }
            public string Name { get; set; }
            public string TeamType { get; set; }
            public bool ISguestUserPresent { get; set; }
            public MenuItem MenuItem { get; set; }
            public BitmapImage Imagebitmap { get; set; }
            public string hasDefaultPhoto { get; set; }
            public string gridProfileImageVisibility { get; set; }
            public string gridProfilePlaceHolderVisibility { get; set; }
            public string profileName { get; set; }
            public string borderPlaceHolderColor { get; set; }

            /// <summary>
            /// The finalizer and Dispose do the same thing: drop the image and menu references.
            /// </summary>
            ~TeamOrFollowersList()
            {
                Dispose();
            }
            public void Dispose()
            {
                this.Imagebitmap = null;
                this.MenuItem = null;
            }
        }
        /// <summary>
        /// Candidates not currently shown as chips; it is the ItemsSource of ColleagueSearch.
        /// AddTeamControl removes an item from it and RemoveTeamControl adds it back at the end.
        /// </summary>
        List<TeamOrFollowersList> temmembersrlist = new List<TeamOrFollowersList>();
        /// <summary>
        /// Removes a chip and returns its item to the candidates. ItemsSource is set to null and
        /// back because a plain List raises no change notifications, so the autocomplete would not
        /// otherwise see the added item. A null control is ignored.
        /// </summary>
        public void RemoveTeamControl(ComposeTeamControl Teamcontrol)
        {
            if (Teamcontrol != null)
            {
                colleagueListBox.Items.Remove(Teamcontrol);
                temmembersrlist.Add(Teamcontrol.DataContext as TeamOrFollowersList);
                ColleagueSearch.ItemsSource = null;
                ColleagueSearch.ItemsSource = temmembersrlist;
                ColleagueSearch.SelectedItem = null;
            }
        }
        /// <summary>
        /// The inner TextBox is found by its template name "Text"; if the template is not applied
        /// yet the lookup yields null and nothing is focused.
        /// </summary>
        public void FocusAutocompletebox()
        {
            TextBox textbox = ColleagueSearch.Template.FindName("Text", ColleagueSearch) as TextBox;
            if (textbox != null)
            {
                textbox.Focus();
            }
        }
        /// <summary>
        /// Keyboard editing of the chip row; the last item is the search box slot, so chip indices
        /// run from 0 to Count-2.
        /// </summary>
        private void colleagueListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                ComposeTeamControl itemToBeDeleted = this.colleagueListBox.SelectedItem as ComposeTeamControl;

                if (itemToBeDeleted != null)
                {
                    // After removal the item that followed slides into this index; if it is a chip
                    // it gets selected, otherwise it is the search box slot and the search box
                    // takes focus.
                    int index = this.colleagueListBox.SelectedIndex;
                    RemoveTeamControl(itemToBeDeleted);
                    ComposeTeamControl itemToBeSelected = this.colleagueListBox.Items[index] as ComposeTeamControl;
                    if (itemToBeSelected != null)
                    {
                        this.colleagueListBox.SelectedIndex = index;
                    }
                    else
                    {
                        FocusAutocompletebox();
                    }
                    return;
                }
            }
            else if (e.Key == Key.Back)
            {
                // Backspace on a selected chip removes it and moves selection to the chip before
                // it, or to the search box when the removed chip was first.
                ComposeTeamControl itemToBeDeleted = this.colleagueListBox.SelectedItem as ComposeTeamControl;
                if (itemToBeDeleted != null)
                {
                    int index = this.colleagueListBox.SelectedIndex;
                    RemoveTeamControl(itemToBeDeleted);
                    if (index != 0)
                    {
                        this.colleagueListBox.SelectedIndex = index - 1;
                        ComposeTeamControl itemSelected = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem container = this.colleagueListBox.ItemContainerGenerator.ContainerFromItem(itemSelected) as ListBoxItem;
                        Keyboard.Focus(container);
                    }
                    else
                    {
                        FocusAutocompletebox();
                    }
                    return;
                }
                else
                {
                    // With no chip selected and an empty search box, Backspace removes the chip
                    // before the selection. For example, with items [A, B, search] and the search
                    // slot selected (index 2) it removes B; if that index holds no chip the null
                    // is ignored by RemoveTeamControl.
                    if (string.IsNullOrEmpty(ColleagueSearch.Text))
                    {
                        int index = this.colleagueListBox.SelectedIndex - 1;
                        if (index > -1)
                        {
                            ComposeTeamControl itemToBeSelected = this.colleagueListBox.Items[index] as ComposeTeamControl;
                            RemoveTeamControl(itemToBeSelected);
                        }
                    }
                }
            }

            else if (e.Key == Key.Left)
            {
                // Left from the search slot moves to the last chip only when the search text is
                // empty, so the caret can still move inside typed text.
                if (colleagueListBox.SelectedIndex == colleagueListBox.Items.Count - 1)
                {

                    if (string.IsNullOrEmpty(ColleagueSearch.SearchText) && colleagueListBox.Items.Count > 1 && colleagueListBox.SelectedIndex != -1)
                    {

                        ComposeTeamControl itemToBeSelected = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex - 1] as ComposeTeamControl;
                        if (itemToBeSelected != null)
                        {
                            this.colleagueListBox.SelectedIndex = this.colleagueListBox.SelectedIndex - 1;
                            ListBoxItem container = this.colleagueListBox.ItemContainerGenerator.ContainerFromItem(itemToBeSelected) as ListBoxItem;
                            Keyboard.Focus(container);
                            // Marking the key handled stops the ListBox's own arrow navigation
                            // from moving the selection a second time.
                            e.Handled = true;


                        }
                    }
                }
                else
                {
                    // Left from any chip but the first moves one chip to the left and gives
                    // keyboard focus to its container.
                    if (colleagueListBox.Items.Count > 1 && colleagueListBox.SelectedIndex > 0)
                    {

                        ComposeTeamControl itemToBeSelected = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex - 1] as ComposeTeamControl;
                        if (itemToBeSelected != null)
                        {
                            this.colleagueListBox.SelectedIndex = this.colleagueListBox.SelectedIndex - 1;
                            ComposeTeamControl itemSelected = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex] as ComposeTeamControl;
                            ListBoxItem container = this.colleagueListBox.ItemContainerGenerator.ContainerFromItem(itemSelected) as ListBoxItem;
                            Keyboard.Focus(container);
                            e.Handled = true;
                        }
                    }
                }
            }

            else if (e.Key == Key.Right)
            {
                // Right from the last chip (index Count-2) moves into the search box; from earlier
                // chips it moves one chip to the right.
                if (colleagueListBox.Items.Count > 1 && colleagueListBox.SelectedIndex == colleagueListBox.Items.Count - 2)
                {
                    FocusAutocompletebox();
                    e.Handled = true;
                }
                else if (colleagueListBox.Items.Count > 1 && colleagueListBox.SelectedIndex > -1 && colleagueListBox.SelectedIndex != colleagueListBox.Items.Count - 1)
                {
                    ComposeTeamControl itemToBeSelected = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex + 1] as ComposeTeamControl;

                    if (itemToBeSelected != null)
                    {
                        this.colleagueListBox.SelectedIndex = this.colleagueListBox.SelectedIndex + 1;
                        ComposeTeamControl itemSelected = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem container = this.colleagueListBox.ItemContainerGenerator.ContainerFromItem(itemSelected) as ListBoxItem;
                        Keyboard.Focus(container);
                        e.Handled = true;
                    }
                }
            }

        }

        /// <summary>
        /// Cancels keyboard focus moving onto a ListBoxItem whose content is an AutoCompleteBox, so
        /// that container does not take focus itself.
        /// </summary>
        private void colleagueListBox_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            IInputElement newFocus = e.NewFocus;
            if (newFocus != null)
            {
                ListBoxItem coverItem = newFocus as ListBoxItem;
                if (coverItem != null)
                {
                    AutoCompleteBox asb = coverItem.Content as AutoCompleteBox;
                    if (asb != null)
                    {
                        e.Handled = true;

                    }
                }
            }
        }

        /// <summary>
        /// Any left click in the chip row sends focus to the search box.
        /// </summary>
        private void colleagueListBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FocusAutocompletebox();
        }
        private void ColleagueSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            SetDefaultTextAutoComplete();
        }
        /// <summary>
        /// Shows the grey prompt only when no chips exist (the list box holds just the search slot)
        /// and the dropdown is closed or has a selection; ColleagueSearch_GotFocus removes it
        /// again.
        /// </summary>
        public void SetDefaultTextAutoComplete()
        {
            if (!ColleagueSearch.IsDropDownOpen || ColleagueSearch.SelectedItem != null)
            {
                if (colleagueListBox.Items.Count == 1)
                {
                    ColleagueSearch.Text = SeldaTra.Constants.STR_ENTER_COLLEAGUENAME;
                    ColleagueSearch.Foreground = Brushes.Gray;
                }
            }
        }

        public bool IsEmailaddressValid(string EmailId)
        {
            string emailaddress = EmailId;
            Regex EmailLookup = new Regex((@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,4})+)$"));
            var match = EmailLookup.Match(emailaddress); if (match.Success)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Builds chips from typed text, or from pemailIDs when given, splitting on ";" and ",".
        /// Pieces that fail the address check, including empty ones, are skipped without a message.
        /// </summary>
        public void CreateControl(string pemailIDs = null)
        {
            String emailid = ColleagueSearch.Text.Trim();
            if (pemailIDs != null)
            {
                emailid = pemailIDs.Trim();
            }
            char[] separators = new char[] { ';', ',' };
            string[] emailids = emailid.Split(separators);
            foreach (string emailadrress in emailids)
            {
                if (IsEmailaddressValid(emailadrress))
                {
                    try
                    {
                        // Email chips use the address as both ID and Name, which is how GetUserIDs
                        // later tells them from colleague chips.
                        TeamOrFollowersList teamSelectedItem = new TeamOrFollowersList();
                        teamSelectedItem.ID = (emailadrress);
                        teamSelectedItem.Name = (emailadrress);
                        teamSelectedItem.Conversation_ID = string.Empty;
                        teamSelectedItem.ImageFilePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        #region default image
                        try
                        {
                            teamSelectedItem.Imagebitmap = SeldaTra.Helper.GetBitmapImage(teamSelectedItem.ImageFilePath, UriKind.Absolute);
                        }
                        catch (Exception)
                        {
                            teamSelectedItem.Imagebitmap = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.Absolute);
                        }
                        #endregion defaultimage
                        // Added here only for AddTeamControl to remove it again, so the item ends
                        // up as a chip and the candidate list keeps its previous contents.
                        temmembersrlist.Add(teamSelectedItem);
                        AddTeamControl(teamSelectedItem);
                    }
                    catch (Exception teamEx)
                    {
                        SeldaTra.Helper.WriteToLogFile("TeamSearch_KeyUp Ex_" + teamEx.Message.ToString(), SeldaTra.LoggingLevel.OPERATIONS, null, true);
                    }
                }
            }
        }

        /// <summary>
        /// This method will create and add the teamcontrol in colleagueListBox
        /// </summary>
        /// <param name="Teamselecteditem"></param>
        public void AddTeamControl(TeamOrFollowersList Teamselecteditem)
        {
            if (Teamselecteditem != null)
            {
                // Builds the chip; its DataContext is the item and its close grid is wired to
                // imgClose_MouseLeftButtonUp.
                ComposeTeamControl ucTeamControl = new ComposeTeamControl();
                if (Teamselecteditem.hasDefaultPhoto != null && Teamselecteditem.hasDefaultPhoto.ToUpper() == "TRUE")
                {
                    ucTeamControl.gridProfileImage.Visibility = Visibility.Collapsed;
                    ucTeamControl.gridProfilePlaceHolder.Visibility = Visibility.Visible;
                    // Picks a placeholder colour by resource key: the value from
                    // SeldaTra.Helper.getSumOfDigits for the ID is appended, so 6 gives
                    // "profilePlaceHolderGridColor6"; FindResource throws if no resource has that
                    // key.
                    long total = SeldaTra.Helper.getSumOfDigits(Teamselecteditem.ID);
                    ucTeamControl.gridProfilePlaceHolder.Background = (SolidColorBrush)FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(total));
                    ucTeamControl.profilePlaceHolderName.Text = Teamselecteditem.profileName;
                }


                ucTeamControl.HorizontalAlignment = HorizontalAlignment.Left;
                ucTeamControl.VerticalAlignment = VerticalAlignment.Center;

                ucTeamControl.DataContext = Teamselecteditem;
                ucTeamControl.imgCloseGrid.MouseLeftButtonUp += new MouseButtonEventHandler(imgClose_MouseLeftButtonUp);

                // Inserting at Count-1 keeps the search slot last; with no chips yet (Count 1) the
                // chip goes to index 0.
                colleagueListBox.Items.Insert(colleagueListBox.Items.Count - 1, ucTeamControl);
                // Taking the item out of the candidates means the same colleague cannot be picked
                // twice.
                temmembersrlist.Remove(Teamselecteditem);

                // Clearing the text and resetting ItemsSource makes the dropdown show the shrunken
                // candidate list.
                ColleagueSearch.Text = "";
                ColleagueSearch.ItemsSource = null;
                ColleagueSearch.ItemsSource = temmembersrlist;

                if (Teamselecteditem.MenuItem != null)
                {
                    Teamselecteditem.MenuItem.Style = (Style)FindResource("SimpleMenuItem");
                }
            }
        }

        /// <summary>
        /// Relies on the close grid's Tag holding its owning ComposeTeamControl.
        /// </summary>
        private void imgClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Grid imgClose = sender as Grid;
            ComposeTeamControl ComposeControl = imgClose.Tag as ComposeTeamControl;
            RemoveTeamControl(ComposeControl);
            FocusAutocompletebox();
        }
        /// <summary>
        /// Hooks the paste handler on the inner text box, and loads candidates only when none are
        /// loaded yet and the header is visible; the load is queued at Render priority on the main
        /// frame's dispatcher.
        /// </summary>
        private void ColleagueSearch_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textbox = ColleagueSearch.Template.FindName("Text", ColleagueSearch) as TextBox;
            if (textbox != null)
            {
                DataObject.AddPastingHandler(textbox, OnPaste);
            }
            if (temmembersrlist.Count == 0 && gridNewHeader.Visibility == System.Windows.Visibility.Visible)
            {
                mainFrameControl.Dispatcher.BeginInvoke(System.Windows
              .Threading.DispatcherPriority.Render, new Action(() => SetTeamMemberCombo()));
            }
        }
        public void EnableTeamWrapPanel()
        {
            colleagueListBox.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Fills the candidates from master-table rows whose chatconversation_type is 'chat'. The
        /// list is cleared only when such rows exist, and each row is wrapped in its own try so one
        /// bad row is logged and the rest still load.
        /// </summary>
        public void SetTeamMemberCombo()
        {
            if (mainFrameControl.chatColleaguesListControl != null && mainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
            {
                DataRow[] drc = mainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatconversation_type='chat'");
                if (drc != null && drc.Length > 0)
                {
                    temmembersrlist.Clear();
                    int count = 0;
                    for (int i = 0; i < drc.Length; i++)
                    {
                        try
                        {
                            IsChatCalliuguelistPresent = true;
                            EnableTeamWrapPanel();
                            TeamOrFollowersList teamSelectedItem = new TeamOrFollowersList();
                            teamSelectedItem.ID = drc[i]["chatColleagueID"].ToString();
                            teamSelectedItem.Name = drc[i]["chatScreenname"].ToString();
                            teamSelectedItem.Conversation_ID = drc[i]["chatconversation_id"].ToString();
                            teamSelectedItem.hasDefaultPhoto = drc[i]["has_default_photo"].ToString();
                            // Upper-cased comparison, so "True" also selects the initials
                            // placeholder built from the row's colour and name columns.
                            if (teamSelectedItem.hasDefaultPhoto.ToUpper() == "TRUE")
                            {
                                setTeamMemberGridPlaceHolder(teamSelectedItem, drc[i]);
                            }
                            else
                            {
                                hideTeamMemberGridPlaceHolder(teamSelectedItem);
                            }
                            teamSelectedItem.ImageFilePath = drc[i]["chatPhoto"].ToString();
                            #region default image
                            BitmapImage defaultImage = null;
                            try
                            {
                                // If the photo path cannot be loaded, the packaged default user
                                // image is used instead.
                                teamSelectedItem.Imagebitmap = SeldaTra.Helper.GetBitmapImage(teamSelectedItem.ImageFilePath, UriKind.RelativeOrAbsolute);
                            }
                            catch (Exception)
                            {
                                teamSelectedItem.Imagebitmap = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                            }

                            #endregion defaultimage
                            teamSelectedItem.TeamType = drc[i]["conv_sub_type"].ToString();
                            temmembersrlist.Add(teamSelectedItem);

                            MenuItem menuitem = new MenuItem();
                            menuitem.DataContext = teamSelectedItem;
                            menuitem.Header = teamSelectedItem.Name;
                            menuitem.Icon = new System.Windows.Controls.Image() { Source = defaultImage, Width = 30, Height = 30, Stretch = System.Windows.Media.Stretch.UniformToFill };




                            // Menu style depends on position: with three or more rows the first is
                            // top, the last bottom, the rest plain; with two rows top then bottom;
                            // a single row gets the single style.
                            if (drc.Length > 2)
                            {
                                if (count == 0)
                                    menuitem.Style = (Style)FindResource("SimpleTopMenuItem");
                                else if (count == drc.Length - 1)
                                    menuitem.Style = (Style)FindResource("SimpleBottomMenuItem");
                                else
                                    menuitem.Style = (Style)FindResource("SimpleMenuItem");
                            }
                            else if (drc.Length == 2)
                            {
                                if (count == 0)
                                    menuitem.Style = (Style)FindResource("SimpleTopMenuItem");
                                else
                                    menuitem.Style = (Style)FindResource("SimpleBottomMenuItem");
                            }
                            else if (drc.Length == 1)
                            {
                                menuitem.Style = (Style)FindResource("SimpleSingleMenuItem");
                            }

                            teamSelectedItem.MenuItem = menuitem;
                            count++;
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("SetTeamMemberCombo Ex::" + ex.Message, SeldaTra.LoggingLevel.OPERATIONS, null, true);
                        }

                    }
                    if (temmembersrlist.Count > 0)
                    {
                        ColleagueSearch.ItemsSource = null;
                        ColleagueSearch.ItemsSource = temmembersrlist;
                    }

                }
            }
        }
        bool IsChatCalliuguelistPresent = false;
        /// <summary>
        /// Only text content counts as a paste; the flag is reset by ColleagueSearch_TextChanged.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            Boolean isText = e.SourceDataObject.GetDataPresent(DataFormats.Text, true);
            if (!isText)
                return;

            String text = e.SourceDataObject.GetData(DataFormats.Text) as String;
            IsPasteDone = true;
        }
        bool IsPasteDone = false;
        /// <summary>
        /// Clears the grey prompt and selects the last list item, the search slot, which the
        /// Backspace and Left handling above treat as the starting point.
        /// </summary>
        private void ColleagueSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            if (ColleagueSearch.Text == SeldaTra.Constants.STR_ENTER_COLLEAGUENAME)
            {
                ColleagueSearch.Text = "";
                ColleagueSearch.Foreground = Brushes.Black;
            }
            colleagueListBox.SelectedIndex = colleagueListBox.Items.Count - 1;
        }
        /// <summary>
        /// Accepts every drag effect and marks the event handled so the text box allows the drop.
        /// </summary>
        private void ColleagueSearch_PreviewDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.All;
            e.Handled = true;
        }

        private void ColleagueSearch_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.All;
            e.Handled = true;
        }

        private void ColleagueSearch_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void ColleagueSearch_TextChanged(object sender, RoutedEventArgs e)
        {
            if (IsPasteDone)
            {
                IsPasteDone = false;
            }
            IsPasteDone = false;
        }

        /// <summary>
        /// Whatever candidate is selected when the dropdown closes becomes a chip.
        /// </summary>
        private void ColleagueSearch_DropDownClosing(object sender, System.Windows.Controls.RoutedPropertyChangingEventArgs<bool> e)
        {
            if (ColleagueSearch.SelectedItem != null)
                AddTeamControl(ColleagueSearch.SelectedItem as TeamOrFollowersList);
        }
        /// <summary>
        /// Disposes through the main frame's reference and then clears it, so the frame no longer
        /// holds a window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            ProgressBar.Visibility = Visibility.Hidden;
            mainFrameControl.adhocHuddleWindow.Dispose();
            mainFrameControl.adhocHuddleWindow = null;
        }
        /// <summary>
        /// Item with a real photo: image visible, placeholder collapsed, first colour of
        /// SeldaTra.Helper.ProfilePlaceHolderGridColor, no initials.
        /// </summary>
        private void hideTeamMemberGridPlaceHolder(TeamOrFollowersList Teamemberitem)
        {
            Teamemberitem.gridProfileImageVisibility = "Visible";
            Teamemberitem.gridProfilePlaceHolderVisibility = "Collapsed";
            Teamemberitem.borderPlaceHolderColor = SeldaTra.Helper.ProfilePlaceHolderGridColor[0];
            Teamemberitem.profileName = string.Empty;
        }
        /// <summary>
        /// Item without a photo: placeholder shown with the colour and initials from the master
        /// row.
        /// </summary>
        private void setTeamMemberGridPlaceHolder(TeamOrFollowersList Teamemberitem, DataRow dataRow)
        {
            Teamemberitem.gridProfileImageVisibility = "Collapsed";
            Teamemberitem.gridProfilePlaceHolderVisibility = "Visible";
            Teamemberitem.borderPlaceHolderColor = dataRow["gridProfilePlaceHolderColor"].ToString();
            Teamemberitem.profileName = dataRow["ProfileNameForPlaceholder"].ToString();
        }
        #endregion


        ~AdhocHuddleWindow()
        {
            Dispose();
        }
        /// <summary>
        /// The UI cleanup is queued on the dispatcher and runs later on the UI thread, while the
        /// candidate items are disposed at once. Unhooking each chip's close handler drops the
        /// chips' references back to this window. Because the list is set to null, a second call
        /// skips the candidate part.
        /// </summary>
        public void Dispose()
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (colleagueListBox.Items != null)
                {

                    foreach (object teamControl in colleagueListBox.Items)
                    {
                        if (teamControl is ComposeTeamControl)
                        {
                            ComposeTeamControl teamControl1 = teamControl as ComposeTeamControl;
                            teamControl1.imgCloseGrid.MouseLeftButtonUp -= new MouseButtonEventHandler(imgClose_MouseLeftButtonUp);
                        }
                    }
                    if (colleagueListBox.Items != null && colleagueListBox.Items.Count > 0)
                    {
                        colleagueListBox.Items.Clear();
                    }
                }
                ColleagueSearch.ItemsSource = null;
            }));
            if (temmembersrlist != null)
            {
                foreach (TeamOrFollowersList teamOrfolower in temmembersrlist)
                {
                    teamOrfolower.Dispose();
                }
                temmembersrlist.Clear();
                temmembersrlist = null;
            }
        }
        /// <summary>
        /// This method is to update UI with the latest setting changes
        /// </summary>
        public void refreshResourceBundleUI()
        {
            // All four colours come from the same DefaultMSForegroundColor entry.
            tblkHuddle.Foreground = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            tblkInviteMember.Foreground = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            btnStartHuddle.Background = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            btnCancel.Background = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            tblkHuddleInfo.Text = string.Format("Note: Huddle functionality currently works only for existing {0} users who are logged in from the Desktop. Mobile users do not receive huddle invitations.",resBundle.GetString("CommonResourceBundle", "appTitle"));
        }
    }
}
