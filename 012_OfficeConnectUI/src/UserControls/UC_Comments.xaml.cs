/*
 * Shows and posts the comments on a server document in a WPF list. Fetching runs off the UI
 * thread: FillCommentsData calls the Connector on a thread-pool thread, stores the resulting
 * DataSet in mdsDocumentComments, and dispatches FillCommentsListBox to the UI thread, which
 * consumes and then clears that field. FillCommentsListBox either rebuilds the list or merges it
 * with the fetched rows by comment id, building each entry through AddComments. Posting runs
 * PostCommentOnline in the background and, on success, starts another fetch. The
 * mblnIsRefreshClick flag, set by the refresh click and by posting, makes that next fill a full
 * rebuild that scrolls to the newest entry.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Diagnostics;
using Microsoft.Win32;
using SeldaTra;
using System.Data;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_Comments.xaml
    /// </summary>
    public partial class UC_Comments : UserControl
    {
        /// <summary>
        /// Recreated on every fetch from the current document's site URL.
        /// </summary>
        private Connector lobjConnector;
        DataSet dsAddDocumentComment = null;
        /// <summary>
        /// Handoff slot between the background fetch and the UI-thread fill. FillCommentsListBox
        /// sets it back to null in its finally block, so a fill that runs without a new fetch sees
        /// null and empties the list.
        /// </summary>
        private DataSet mdsDocumentComments;
        private bool mblnIsFirstTime = true;
        /// <summary>
        /// Set by the refresh click and after a post. It makes the next fill clear and rebuild the
        /// list and scroll to the last entry, and that fill resets it.
        /// </summary>
        private bool mblnIsRefreshClick = false;
        /// <summary>
        /// Holds the "User" and "coauthers" tables of the last fetch. AddComments reads both with
        /// the same row index, so user row N is shown with comment row N.
        /// </summary>
        DataTable mdtUsers = null;
        DataTable mdtCommentsDetails = null;
        public OfficeConnectUI.MSOffice.OfficeDocument OfficeDoc { get; set; }


        public UC_Comments()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns the control itself.
        /// </summary>
        public UC_Comments CommentsTab
        {
            get
            {
                return this;
            }
        }
        #region GlobalVariables
            /// <summary>
            /// These delegates are invoked with BeginInvoke, which on .NET Framework runs the
            /// target on a thread-pool thread, keeping the network calls off the UI thread.
            /// </summary>
            private delegate void FillCommentsDataDelegate();
            private delegate void FillCommentsListBoxDelegate();
            private delegate void PostCommentDelegate(string lstComments);
        #endregion

            #region Methods

            #region FillCommentsDataOnline
            /// <summary>
            /// Runs on a background thread, so no UI element may be touched here and the list
            /// update is queued to the dispatcher. It relies on OfficeDoc being set.
            /// </summary>
            public void FillCommentsData()
            {
                // The connector and the comments request are both built from the document's
                // properties and its site cookies.
                lobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                mdsDocumentComments = lobjConnector.GetDocumentComments(OfficeDoc.mobjProperties.ID, OfficeDoc.mobjProperties.objSite.Cookies);
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new FillCommentsListBoxDelegate(FillCommentsListBox));
            }
            #endregion

            #region FillCommentsListBoxDelegate
            /// <summary>
            /// Must run on the UI thread. When both tables have rows it takes one of three paths:
            /// an empty list is filled from scratch, a pending refresh clears and rebuilds it, and
            /// otherwise the list is synchronised with the fetched ids. Exceptions are logged
            /// rather than rethrown.
            /// </summary>
            public void FillCommentsListBox()
            {
                try
                {
                    this.Cursor = System.Windows.Input.Cursors.Wait;

                    // Non-server documents skip all list changes and only get the placeholder if
                    // the list is empty.
                    if (OfficeDoc != null && OfficeDoc.mblnIsServerDocument)
                    {
                        
                        if (mdsDocumentComments != null)
                        {
                            mdtUsers = mdsDocumentComments.Tables["User"];
                            mdtCommentsDetails = mdsDocumentComments.Tables["coauthers"];

                            if (mdtUsers != null && mdtUsers.Rows.Count > 0 && mdtCommentsDetails != null && mdtCommentsDetails.Rows.Count > 0)
                            {
                                // First load: every fetched row is added in table order.
                                if (lstUserComments.Items.Count == 0)
                                {
                                    for (int cnt = 0; cnt < mdtUsers.Rows.Count; cnt++)
                                    {
                                        AddComments(cnt);
                                    }
                                }
                                else if (mblnIsRefreshClick)
                                {
                                    lstUserComments.Items.Clear();
                                    mblnIsRefreshClick = false;
                                    for (int cnt = 0; cnt < mdtUsers.Rows.Count; cnt++)
                                    {
                                        AddComments(cnt);
                                    }
                                    // After a rebuild the newest entry, which is the last one
                                    // added, is selected and scrolled into view.
                                    if (lstUserComments.Items.Count > 0)
                                    {
                                        lstUserComments.SelectedIndex = lstUserComments.Items.Count - 1;
                                        lstUserComments.ScrollIntoView(lstUserComments.Items[lstUserComments.Items.Count - 1]);
                                    }
                                }
                                else
                                {
                                    UC_UserCommentTemplate objAddComments = null;
                                    // First pass: each fetched comment whose upper-cased id is not
                                    // yet on any list entry is added. Ids are compared upper-cased
                                    // because txtComment.DataContext holds the id in upper case.
                                    for (int count = 0; count < mdtUsers.Rows.Count; count++)
                                    {
                                        string strId = mdtCommentsDetails.Rows[count]["id"].ToString().ToUpper();
                                        string lstId = string.Empty;
                                        bool blnIsFound = false;
                                        for (int listCount = 0; listCount < lstUserComments.Items.Count; listCount++)
                                        {
                                            objAddComments = (UC_UserCommentTemplate)lstUserComments.Items[listCount];
                                            lstId = objAddComments.txtComment.DataContext.ToString().ToUpper();
                                            if (strId == lstId)
                                            {
                                                blnIsFound = true;
                                                break;
                                            }
                                        }

                                        if (!blnIsFound)
                                        {
                                            AddComments(count);
                                        }

                                    }

                                    // Second pass: entries whose id no longer appears in the
                                    // fetched comments are removed. The index advances only when
                                    // an entry is kept, because RemoveAt shifts the following
                                    // entries down. For example, with entries A, B, C and B
                                    // deleted on the server, index 1 is checked twice: first B,
                                    // which is removed, then C.
                                    int listcounter = 0;
                                    while (listcounter < lstUserComments.Items.Count)
                                    {
                                        string lstId = string.Empty;
                                        objAddComments = (UC_UserCommentTemplate)lstUserComments.Items[listcounter];
                                        lstId = objAddComments.txtComment.DataContext.ToString().ToUpper();

                                        bool blnIsFound = false;
                                        for (int strcount = 0; strcount < mdtCommentsDetails.Rows.Count; strcount++)
                                        {
                                            string strId = mdtCommentsDetails.Rows[strcount]["id"].ToString().ToUpper();
                                            if (lstId == strId)
                                            {
                                                listcounter += 1;
                                                blnIsFound = true;
                                                break;
                                            }
                                        }
                                        if (!blnIsFound)
                                        {
                                            RemoveComments(listcounter);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // When a table is missing or empty, a list holding exactly one
                                // entry is emptied so the placeholder below can be shown.
                                if (lstUserComments.Items.Count == 1)
                                {
                                    lstUserComments.Items.RemoveAt(0);
                                }
                            }
                        }
                        else
                        {
                            // No data set arrived, either because the fetch returned none or
                            // because the fill ran without a fetch, so every entry is removed.
                            RemoveOldCommentsFromList();
                        }
                    }

                    // The placeholder is a plain StackPanel rather than a comment template, and it
                    // is shown whenever the list ends up empty, including for non-server
                    // documents.
                    if (lstUserComments.Items.Count == 0)
                    {
                        StackPanel panel1 = new StackPanel();
                        panel1.Margin = new Thickness(0, 2, 0, 0);
                        TextBlock txtBlk = new TextBlock();
                        txtBlk.Text = "No comments available.";
                        txtBlk.Foreground = new SolidColorBrush(Colors.DarkGray);
                        panel1.Children.Add(txtBlk);
                        lstUserComments.Items.Add(panel1);
                    }
                }
                catch (Exception exc)
                {
                    Helper.WriteToLogFile("UC_Comments.cs -  FillCommentsListBox " + exc.Message, LoggingLevel.Error);
                }
                finally
                {
                    // Clearing the handoff field means each fetched data set is applied only once.
                    mdsDocumentComments = null;
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
            #endregion

            #region RemoveOldCommentsFromList
            /// <summary>
            /// In effect this always removes index 0: intCount stays 0 and each RemoveAt shifts the
            /// rest down, so the loop ends when the list is empty.
            /// </summary>
            public void RemoveOldCommentsFromList()
            {
                try
                {
                    if (lstUserComments.Items.Count > 0)
                    {
                        int intCount = 0;
                        while (intCount < lstUserComments.Items.Count)
                        {
                            lstUserComments.Items.RemoveAt(intCount);
                        }
                    }
                }
                catch (Exception exc)
                {

                    Helper.WriteToLogFile("UC_Comments -  RemoveOldCommentsFromList " + exc.Message, LoggingLevel.Error);
                }
            }
            #endregion

            #region AddComments
            /// <summary>
            /// Builds one comment entry from row pintIndex of both tables and appends it to the
            /// list. Any failure, such as a missing column, a bad index or an unconvertible
            /// timestamp, is logged and that entry is skipped.
            /// </summary>
            private void AddComments(int pintIndex)
            {
                UC_UserCommentTemplate objAddComments = null;
                string strPath = string.Empty;
                try
                {
                    objAddComments = new UC_UserCommentTemplate();
                    strPath = mdtUsers.Rows[pintIndex]["photo"].ToString();

                    bool blnIsSiteHost = IsSiteHost(strPath);
                    if (blnIsSiteHost && strPath.Contains("?"))
                    {
                        strPath = strPath + "&" + OfficeDoc.mobjProperties.objSite.Cookies;
                    }
                    else if (blnIsSiteHost)
                    {
                        strPath = strPath + "?" + OfficeDoc.mobjProperties.objSite.Cookies;
                    }
                    
                    objAddComments.imgUser.Source = Helper.GetBitmapImage(strPath, UriKind.RelativeOrAbsolute);
                    objAddComments.imgUser.DataContext = mdtUsers.Rows[pintIndex]["id"].ToString();

                    // The profile URL is optional; without it the picture gets an arrow cursor and
                    // no tooltip.
                    if (mdtUsers.Columns.Contains("user_profile_url"))
                    {
                        objAddComments.imgUser.Tag = mdtUsers.Rows[pintIndex]["user_profile_url"];
                    }

                    if (objAddComments.imgUser.Tag == null || objAddComments.imgUser.Tag.ToString() == string.Empty)
                    {
                        objAddComments.imgUser.Cursor = Cursors.Arrow;
                        objAddComments.imgUser.ToolTip = null;
                    }

                    objAddComments.txtUserName.Text = mdtUsers.Rows[pintIndex]["name"].ToString();
                    // The body is URL-unescaped before being split into plain and hyperlinked
                    // text.
                    ConvertToHyperlinkedText(Uri.UnescapeDataString(mdtCommentsDetails.Rows[pintIndex]["body"].ToString()), objAddComments);
                    // The upper-cased comment id identifies the entry during the merge in
                    // FillCommentsListBox.
                    objAddComments.txtComment.DataContext = mdtCommentsDetails.Rows[pintIndex]["id"].ToString().ToUpper();

                    DateTime dtDateTime;
                    TimeSpan tsDuration;

                    string strUserID = OfficeDoc.mobjProperties.objSite.UserID.ToUpper();
                    string strLoginID = mdtUsers.Rows[pintIndex]["email"].ToString().ToUpper();

                    if (!strUserID.Contains("@"))
                        strLoginID = strLoginID.Substring(0, strLoginID.LastIndexOf("@"));

                    // Only the author's own comments show the remove link. That link gets the
                    // document, this control and the comment id.
                    if (strUserID == strLoginID)
                    {
                        objAddComments.txtRemoveComments.Visibility = System.Windows.Visibility.Visible;
                        objAddComments.OfficeDoc = OfficeDoc;
                        objAddComments.UC_Comments = this;
                        objAddComments.txtRemoveComments.DataContext = mdtCommentsDetails.Rows[pintIndex]["id"].ToString().ToUpper();
                    }

                    // created_at is read as a 64-bit integer and converted through
                    // Helper.GetDateTime; the result is compared against the local DateTime.Now.
                    dtDateTime = Helper.GetDateTime(Convert.ToInt64(mdtCommentsDetails.Rows[pintIndex]["created_at"]));
                    // Today's comments show a relative age built from the whole-hour and minute
                    // components: 2 h 15 min gives '2 hours ago', 0 h 1 min gives '1 min ago', 0 h
                    // 5 min gives '5 mins ago', and under a minute gives 'a moment ago'. Older
                    // comments show the clock time and the date in separate labels.
                    if (dtDateTime.Date == DateTime.Now.Date)
                    {
                        tsDuration = DateTime.Now.Subtract(dtDateTime);
                        if (tsDuration.Hours > 0)
                        {
                            objAddComments.lblTime.Content = tsDuration.Hours + " hours ago";
                        }
                        else if (tsDuration.Minutes == 1)
                        {
                            objAddComments.lblTime.Content = tsDuration.Minutes + " min ago";
                        }
                        else if (tsDuration.Minutes > 1)
                        {
                            objAddComments.lblTime.Content = tsDuration.Minutes + " mins ago";
                        }
                        else
                        {
                            objAddComments.lblTime.Content = "a moment ago";
                        }
                    }
                    else
                    {
                        objAddComments.lblTime.Content = dtDateTime.ToString("hh:mm tt");

                        objAddComments.lblDate.Content = dtDateTime.ToString("MMM dd, yyyy");
                    }

                    lstUserComments.Items.Add(objAddComments);
                }
                catch (Exception exc)
                {
                    Helper.WriteToLogFile("UC_Comments.cs -  AddComments " + exc.Message, LoggingLevel.Error);
                }

            }
            #endregion

            /// <summary>
            /// Returns true when the path cannot be parsed as an absolute URI, treating it as
            /// relative to the site, or when its host equals the site URL's host, ignoring case. It
            /// returns false if the site URL itself is not absolute.
            /// </summary>
            private bool IsSiteHost(string pstrPath)
            {
                Uri uriPath, uriSite;
                if (!Uri.TryCreate(pstrPath, UriKind.Absolute, out uriPath))
                    return true;
                return Uri.TryCreate(OfficeDoc.mobjProperties.objSite.URL.ToString(), UriKind.Absolute, out uriSite)
                    && string.Equals(uriPath.Host, uriSite.Host, StringComparison.OrdinalIgnoreCase);
            }

            #region ConvertToHyperlinkedText
            void ConvertToHyperlinkedText(string text, UC_UserCommentTemplate txtComments)
            {
                string[] stringParts = text.Split(new char[] { ' ' });
  
                if (stringParts.Length > 0)
                {
                const string regExPattern = @"((www\.|(http|https|ftp|news|file)+\:\/\/)[&#95;.a-z0-9-]+\.[a-z0-9\/&#95;:@=.+?,##%&~-]*[^.|\'|\# |!|\(|?|,| |>|<|;|\)])";
                    Regex regex = new Regex(regExPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    foreach (var stringPart in stringParts)
                    {
                        if (regex.IsMatch(stringPart, 0))
                        {
                            Hyperlink hyperlink = new
                                Hyperlink(){NavigateUri = new Uri(stringPart, UriKind.RelativeOrAbsolute)};
                                hyperlink.Foreground = new SolidColorBrush(Color.FromArgb(255, 48, 40, 255));
                                hyperlink.Cursor = Cursors.Hand;
                            hyperlink.Inlines.Add(stringPart);
                            hyperlink.RequestNavigate += new RequestNavigateEventHandler(hyperLink_RequestNavigate);
                            txtComments.txtComments.Inlines.Add(" ");
                            txtComments.txtComments.Inlines.Add(hyperlink);
                        }
                        else
                        {
                            txtComments.txtComments.Inlines.Add(" " + stringPart);
                        }
                    }
                }
            }
            private void hyperLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
            {
                Uri uri = e.Uri;
                if (uri == null)
                    return;
                if (!uri.IsAbsoluteUri && !Uri.TryCreate("http://" + uri.OriginalString, UriKind.Absolute, out uri))
                    return;
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps ||
                    uri.Scheme == Uri.UriSchemeFtp || uri.Scheme == Uri.UriSchemeNews)
                {
                    Process.Start(uri.AbsoluteUri);
                }
            }
            #endregion

            #region RemoveComments
            private void RemoveComments(int pintIndex)
            {
                lstUserComments.Items.RemoveAt(pintIndex);
            }
            #endregion

            #region PostCommentOnline
            /// <summary>
            /// Runs on a thread-pool thread. A non-null result starts a fresh background fetch and
            /// returns, while a null result or an exception falls through to the UI-thread error
            /// path.
            /// </summary>
            private void PostCommentOnline(string lstComments)
            {
                try
                {
                    Connector lobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                    DataSet dsAddDocumentComment = lobjConnector.AddDocumentComment(OfficeDoc.mobjProperties.ID, lstComments, OfficeDoc.mobjProperties.objSite.Cookies);
                    if (dsAddDocumentComment != null)
                    {
                        FillCommentsDataDelegate objFillCommentsDataDelegate = new FillCommentsDataDelegate(FillCommentsData);
                        // The follow-up fetch runs on another pool thread and updates the list
                        // through the dispatcher, so this method returns without waiting for it.
                        objFillCommentsDataDelegate.BeginInvoke(null, null);
                        return;
                    }
                }
                catch (Exception exc)
                {
                    Helper.WriteToLogFile("UC_Comments.cs -  PostCommentOnline " + exc.Message, LoggingLevel.Error);
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The typed text is put back only if the box is still empty, so nothing typed
                    // since posting is overwritten. The quote encoding applied before sending is
                    // undone here.
                    if (txtUserComment.Text.Trim() == string.Empty)
                    {
                        txtUserComment.Background = Brushes.White;
                        lblTypeCommentText.Visibility = System.Windows.Visibility.Hidden;
                        txtUserComment.Text = lstComments.Replace("&#34;", "\"");
                    }
                    // The message is shown on every failure, whether or not the text was restored.
                    MessageBox.Show("The comment could not be posted. Please try again.");
                }));
            }

            #endregion

            #region CallFillCommentData
            /// <summary>
            /// Starts the background fetch only for server documents.
            /// </summary>
            public void CallFillCommentData()
            {
                //call delegate to fill comments list on initial user control load
                try
                {
                    if (OfficeDoc != null && OfficeDoc.mblnIsServerDocument)
                    {
                        FillCommentsDataDelegate objFillCommentsDataDelegate = new FillCommentsDataDelegate(FillCommentsData);
                        objFillCommentsDataDelegate.BeginInvoke(null, null);
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_Comments.cs -  UserControl_Loaded " + ex.Message, LoggingLevel.Error);
                }
            }
            #endregion
            #endregion

            #region Events
            private void UserControl_Loaded(object sender, RoutedEventArgs e)
            {
                // Set Focus to initial focusable control to prevent textbox from automatically getting focus on initial load
                    lblTextLimit.Focus();
                    // Fetches only when the list is empty and visible, so loading the control
                    // again keeps its current entries.
                    if (lstUserComments.Items.Count == 0 && lstUserComments.IsVisible)
                    {
                        CallFillCommentData();
                    }
            }
            private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                // Refresh: forces the next fill to rebuild the whole list.
                mblnIsRefreshClick = true;

                FillCommentsDataDelegate objFillCommentsDataDelegate = new FillCommentsDataDelegate(FillCommentsData);
                objFillCommentsDataDelegate.BeginInvoke(null, null);
            }
            private void btnAddComment_Click(object sender, RoutedEventArgs e)
            {
                // Whitespace-only input is not posted.
                if (txtUserComment.Text.Trim() != string.Empty)
                {
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                    try
                   {
                        string strComments = string.Empty;
                        // Double quotes are sent as '&#34;'. PostCommentOnline reverses this when
                        // it restores a failed comment.
                        if (txtUserComment.Text.Contains('"'))
                        {
                            strComments = txtUserComment.Text.Trim().Replace("\"", "&#34;");
                        }
                        else
                        {
                            strComments = txtUserComment.Text.Trim();
                        }
                        
                        PostCommentDelegate objPostCommentDelegate = new PostCommentDelegate(PostCommentOnline);
                        objPostCommentDelegate.BeginInvoke(strComments, null, null);

                        // The box is cleared before the post finishes. The refresh flag makes the
                        // fill triggered by a successful post rebuild the list and scroll to the
                        // new comment.
                        txtUserComment.Text = string.Empty;
                        mblnIsRefreshClick = true;

                    }
                    catch (Exception exc)
                    {
                        Helper.WriteToLogFile("UC_Comments.cs -  btnAddComment_Click " + exc.Message, LoggingLevel.Error);
                    }
                }
            }

            /// <summary>
            /// Keeps the remaining-characters label at 999 minus the text length and enables
            /// posting only for trimmed lengths from 1 to 999. For example, 10 characters show 989,
            /// while 1005 non-blank characters show -6 and disable the button.
            /// </summary>
            private void txtUserComment_TextChanged(object sender, TextChangedEventArgs e)
            {
                try
                {
                    int count = 0;
                    //validation will be done only when 
                    //txtusercomment has some value
                    if (txtUserComment.Text != String.Empty)
                    {
                        string charcount = txtUserComment.Text;
                        // The label is rewritten for every character, and only the last value, 999
                        // minus the length, remains.
                        for (int i = 0; i < charcount.Length; i++)
                        {
                            char c = charcount[i];
                            count = count + 1;
                            //display remaining characters
                            lblTextLimit.Content = Convert.ToString(999 - count);
                        }

                    }
                    else
                    {
                        //display remaining characters
                        lblTextLimit.Content = "999";

                    }
                    if (txtUserComment.Text.Trim() == String.Empty)
                    {
                        btnAddComment.IsEnabled = false;
                    }
                    else
                    {
                        if (txtUserComment.Text.Trim().Length >= 1000)
                        {
                            btnAddComment.IsEnabled = false;
                        }
                        else if (btnAddComment != null)
                        {
                            btnAddComment.IsEnabled = true;
                        }
                    }
                }
                catch (Exception exc)
                {
                    Helper.WriteToLogFile("UC_Comments.cs -  txtUserComment_TextChanged " + exc.Message, LoggingLevel.Error);
                }
            }

            private void txtUserComment_GotFocus(object sender, RoutedEventArgs e)
            {
                //change background to white instead of light blue 
                txtUserComment.Background = Brushes.White;
                lblTypeCommentText.Visibility = System.Windows.Visibility.Hidden;
            }

            /// <summary>
            /// Restores the transparent background and the prompt label only when nothing but
            /// whitespace was typed.
            /// </summary>
            private void txtUserComment_LostFocus(object sender, RoutedEventArgs e)
            {
                if (txtUserComment.Text.Trim() == string.Empty)
                {
                    txtUserComment.Background = System.Windows.Media.Brushes.Transparent;
                    lblTypeCommentText.Visibility = System.Windows.Visibility.Visible;
                }
            }

            /// <summary>
            /// Clicking the prompt label hides it and whitens the box, just as focusing the box
            /// does.
            /// </summary>
            private void lblTypeCommentText_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                if (lblTypeCommentText.Visibility == System.Windows.Visibility.Visible)
                {
                    //change background to white instead of light blue 
                    txtUserComment.Background = Brushes.White;
                    lblTypeCommentText.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        #endregion
    }
}
