/*
 * Shows three collapsible sections for the open document: its coauthors, its file details, and
 * other files related to it, plus a type-ahead box for inviting new coauthors. Each server request
 * goes through Connector on a thread-pool thread started with a delegate's BeginInvoke. The result
 * is stored in a field, and a fill method is then queued onto the UI thread with
 * Dispatcher.BeginInvoke, which reads that field. So ldtCoAuthor, ldtms_response, dsFileDetasils,
 * dsRelatedFiles and ldtUser are hand-off state between fetch and fill. OfficeDoc must be set
 * before a section fetches, because every fetch reads its site URL, ID and cookies. A half-second
 * DispatcherTimer, started by size changes, shortens displayed names to fit the current width and
 * stops itself after each tick.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Documents;
using SeldaTra;
using ListViewItem = System.Windows.Controls.ListViewItem;
using OfficeConnectUI.MSOffice;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_Expander.xaml
    /// </summary>
    public partial class UC_Expander : UserControl
    {
        /// <summary>
        /// Set to true by AddCoAuthor when a row's role is OWNER and its email equals the site user
        /// ID, comparing without regard to case; nothing here sets it back to false.
        /// </summary>
        public bool lblnCheckOwner = false;
        /// <summary>
        /// Overwritten inside the comparison loops with the uppercased photo path of each list item
        /// examined, so after a loop it holds the last item looked at, not a per-author value.
        /// </summary>
        public string lstrOldPhotoPath { get; set; }
        /// <summary>
        /// When true, the next AddCoauthorInListView that has author rows clears the pending
        /// invitee list through RemoveCoAuthorFromLocalList and resets this flag, so the clear
        /// happens only once per setting.
        /// </summary>
        public bool mblnIsNewFile = false;
        /// <summary>
        /// The suggestion most recently picked with Enter or the mouse; its ID is held in
        /// mstrUserID, and both are passed to the duplicate check and then to
        /// AddUserInCoautherList.
        /// </summary>
        string mstrUserName = string.Empty;
        string mstrUserID = string.Empty;
        int mintCoauthorNameSize = 12;
        /// <summary>
        /// Character limit for the first text shown for a coauthor name or a related file name,
        /// applied by GetContentToDisplay before the resize timer refits the text to the real
        /// width.
        /// </summary>
        int mintTextSize = 30;
        int mintOwnerEditorSize = 15;
        /// <summary>
        /// Toggles between 0 and 1 in imgDeleteCoAuthor_MouseLeftButtonUp, so the 4-pixel height
        /// correction made while the invitee list is at its maximum height is applied only once
        /// until the list shrinks again.
        /// </summary>
        int mintCount = 0;
        /// <summary>
        /// The "users" table from the last coauthor fetch, re-sorted by name. It is written on a
        /// background thread in SetCoAuthorDetails and read on the UI thread by
        /// AddCoauthorInListView, AddCoAuthor and SortedListview.
        /// </summary>
        DataTable ldtCoAuthor = null;
        /// <summary>
        /// The "ms_response" table from the last coauthor fetch. AddCoAuthor reads can_remove from
        /// its first row, and AddCoauthorInListView reads can_add from every row.
        /// </summary>
        DataTable ldtms_response = null;
        /// <summary>
        /// The "Users" table from the most recent user search. Since several searches can be in
        /// flight at once, it holds whichever response was stored last when ShowUserListPopUp runs.
        /// </summary>
        DataTable ldtUser;
        /// <summary>
        /// Related-files result handed from GetOtherFilesInFolderData to FillOtherFilesInfolder,
        /// which sets it back to null in its finally block.
        /// </summary>
        DataSet dsRelatedFiles = null;
        /// <summary>
        /// File-details result handed from GetFileInformation to the fill methods;
        /// FillFileInformation sets it back to null when it finishes, whether or not filling
        /// succeeded.
        /// </summary>
        DataSet dsFileDetasils = null;
        /// <summary>
        /// Passed to SortedListview from AddCoauthorInListView. When it is null or has no rows,
        /// SortedListview keeps the currently-editing entries in their existing order instead of
        /// reordering them by name.
        /// </summary>
        DataTable mdtCurrentlyEditingCoauthor = null;
        OfficeDocument mobjOfficeDoc = null;
        double mdblCoauthorNameWidth = 0;
        /// <summary>
        /// Outer control height recorded by SetSocialDashBoardHeight. Zero means it has not been
        /// measured yet, which AddCoauthorInListView uses to trigger a first sizing;
        /// UserControl_SizeChanged compares against it to detect a real height change.
        /// </summary>
        double mdblCoAuthorHeight = 0;
        double mdblDocumentInfoHeight = 0;
        double mdblWidth = 0;
        /// <summary>
        /// The "Files" table of the last related-files fetch; AddOtherFilesInFolder reads its rows
        /// by index, so it must be set before any call to that method.
        /// </summary>
        DataTable mdtRelatedFilesInFolder = null;
        /// <summary>
        /// Created when the control loads. Size handlers call Start and the tick handler calls
        /// Stop, so each Start leads to a single refit pass half a second later.
        /// </summary>
        System.Windows.Threading.DispatcherTimer mobjResizeTimer;
        double mdblCoauthorNameListWidth = 0;

        public UC_Expander()
        {
            InitializeComponent();
        }
        #region Event Handling
        /// <summary>
        /// Both delegate types are used only to queue parameterless work onto the UI thread:
        /// AddCoauthorInListView after a coauthor fetch and ShowUserListPopUp after a user search.
        /// </summary>
        private delegate void CoAuthorUIDelegate();
        private delegate void UserListUIDelegate();

        
    

        /// <summary>
        /// Event is generated whenever Expand Coauthor is expanded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExpCoAuthor_Expanded(object sender, RoutedEventArgs e)
        {
            // Only writes a debug entry; fetching and layout on expansion are done in
            // ExpCoAuthor_Expanded_1.
            Helper.WriteToLogFile("UC_Expander.cs -  ExpCoAuthor_Expanded", LoggingLevel.Debug);
        }

       
        /// <summary>
        /// Event is generated whenever Document Information is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UC_DocumentInformation_Loaded(object sender, RoutedEventArgs e)
        {
            // Only writes a debug entry; the document details are loaded by GetFileInformation and
            // the fill methods.
            Helper.WriteToLogFile("UC_Expander.cs -  RemoveCoAuthorFromLocalList", LoggingLevel.Debug);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set and gets the reference of the OfficeDocument object
        /// </summary>
        public OfficeDocument OfficeDoc
        {
            get
            {
                // Reads and writes mobjOfficeDoc directly. GetOtherFilesInFolderData uses the
                // field and the other methods use this property, so both always refer to the same
                // object.
                return mobjOfficeDoc;
            }
            set
            {
                mobjOfficeDoc = value;
            }
        }

        /// <summary>
        /// Set to an empty string when the coauthor or document-information section fetches on
        /// expanding; no method here reads it.
        /// </summary>
        public string RibbonClick { get; set; }

        /// <summary>
        /// This property and the two below expose the named expanders so outside code can read or
        /// change their expanded state.
        /// </summary>
        public Expander CoauthorExpander
        {
            get
            {
                return ExpCoAuthor;
            }
        }

        public Expander DocumentInformationExpander
        {
            get
            {
                return ExpDocumentInformation;
            }
        }

        public Expander OtherFilesInFolderExpander
        {
            get
            {
                return ExpOtherFilesInFolder;
            }
        }
        #endregion

        /// <summary>
        ///created on 24/2/12,
        ///Removes all item from the co author list view ,which are added while creating a new file
        /// </summary>
        public void RemoveCoAuthorFromLocalList()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  RemoveCoAuthorFromLocalList start", LoggingLevel.Debug);
            try
            {
                if (lstCoauthorNameList.Items.Count > 0)
                {
                    // The index is never advanced because RemoveAt(0) shifts every later item
                    // down; the loop ends when the count reaches zero. For example, with three
                    // items it makes three RemoveAt(0) calls.
                    for (int intcount = 0; intcount < lstCoauthorNameList.Items.Count; )
                    {
                        lstCoauthorNameList.Items.RemoveAt(intcount);
                    }
                    // The invitee list is hidden only when it had items; an already empty list
                    // keeps its current visibility.
                    lstCoauthorNameList.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander -  RemoveCoAuthorFromLocalList " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  RemoveCoAuthorFromLocalList end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Setes Coauthor Details
        /// </summary>
        public void SetCoAuthorDetails()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  SetCoAuthorDetails start", LoggingLevel.Debug);
            Connector lobjConnector = null;
            SiteOffice lobjSites = new SiteOffice();
            DateTime ldtstrt = new DateTime();
            DateTime ldtstop = new DateTime();
            DataSet ldsCoAuthors = null;
            FenroDorSites lobjFenroDorites = new FenroDorSites();
            try
            {
                // Called through FetchCoAuthorDelegate it runs on a thread-pool thread;
                // btnAdd_Click calls it directly on the UI thread. With no OfficeDoc nothing is
                // fetched and no list update is queued.
                if (OfficeDoc != null)
                {
                    lobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                    ldtstrt = System.DateTime.Now;
                    Helper.WriteToLogFile("Start Coauthor List  : " + ldtstrt.ToString(), LoggingLevel.Debug);
                    // Network call with the site URL, document ID and session cookies. If the
                    // returned DataSet is null, the next lines throw, the error is logged and no
                    // UI update is queued.
                    ldsCoAuthors = lobjConnector.CoAuthorList(OfficeDoc.mobjProperties.objSite.URL, OfficeDoc.mobjProperties.ID, OfficeDoc.mobjProperties.objSite.Cookies);	// set the coauthor list
                    ldtstop = System.DateTime.Now;
                    Helper.WriteToLogFile("After CoauthorList response Difference : " + (ldtstop - ldtstrt).ToString(), LoggingLevel.Debug);
                    Helper.WriteToLogFile("=========== After response CoAuthorList ==========", LoggingLevel.Debug);
                    ldtms_response = ldsCoAuthors.Tables["ms_response"];
                    ldtCoAuthor = ldsCoAuthors.Tables["users"];
                    DataView objView;
                    // Sorting through DefaultView and copying with ToTable gives a new table in
                    // name order. That way AddCoAuthor appends new authors alphabetically, and
                    // SortedListview orders offline authors by name.
                    if (ldtCoAuthor != null)
                    {
                        objView = ldtCoAuthor.DefaultView;
                        objView.Sort = "name";
                        ldtCoAuthor = objView.ToTable();
                    }
                    // WPF controls may only be touched on the dispatcher thread, so the list
                    // update is queued there. It reads ldtCoAuthor when it runs, so a later fetch
                    // that finishes first changes the data it uses.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new CoAuthorUIDelegate(AddCoauthorInListView));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  SetCoAuthorDetails " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  SetCoAuthorDetails end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Set coauthorship to addcoauthor Ui lstview control
        /// </summary>
        private void AddCoauthorInListView()
        {
            // Runs on the UI thread. It merges the freshly fetched authors into lstCoauthor
            // instead of rebuilding it, so existing row controls and their loaded photos are kept.
            Helper.WriteToLogFile("UC_Expander.cs -  AddCoauthorInListView start", LoggingLevel.Debug);
            DataTable ldtNew = new DataTable();
            this.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                // With a null or empty author table, the list and the add button are left as they
                // are; only the finally block runs.
                if (ldtCoAuthor != null && ldtCoAuthor.Rows.Count > 0)
                {
                    string lstrOldTempPhotoPath = string.Empty;
                    lstCoauthor.Visibility = Visibility.Visible;

                    if (mblnIsNewFile)
                    {
                        mblnIsNewFile = false;
                        RemoveCoAuthorFromLocalList();
                    }

                    // An empty list means a first fill: every row becomes a new row control, and
                    // the list is then reordered so currently-editing authors come first.
                    if (lstCoauthor.Items.Count == 0)
                    {
                        for (int intcount = 0; intcount < ldtCoAuthor.Rows.Count; intcount++)
                        {
                            AddCoAuthor(intcount);
                        }
                        SortedListview(mdtCurrentlyEditingCoauthor);

                    }
                    else
                    {

                        UC_CoAuthors lUserControlCoauthor = null;
                        for (int intcount = 0; intcount < ldtCoAuthor.Rows.Count; intcount++)
                        {
                            // IDs, roles and photo paths are uppercased on both sides, so these
                            // comparisons ignore case.
                            string lstrUserID = ldtCoAuthor.Rows[intcount]["id"].ToString().ToUpper();
                            string lstrUserType = ldtCoAuthor.Rows[intcount]["role"].ToString().ToUpper();
                            string lstrphotoPath = ldtCoAuthor.Rows[intcount]["photo"].ToString().ToUpper();
                            string lstrLVUserID = string.Empty;
                            string lstrLVUserType = string.Empty;
                            string lstrUrl = string.Empty;
                            bool lbloldCoauthor = false;

                            // Linear search for the list item with the same user ID; the cost is
                            // rows times items for each refresh.
                            for (int lintLVCount = 0; lintLVCount < lstCoauthor.Items.Count; lintLVCount++)
                            {
                                lUserControlCoauthor = (UC_CoAuthors)(lstCoauthor.Items[lintLVCount]);
                                lstrLVUserID = lUserControlCoauthor.lblUserId.Content.ToString().ToUpper();
                                lstrLVUserType = lUserControlCoauthor.lblType.Content.ToString().ToUpper();
                                lstrOldPhotoPath = lUserControlCoauthor.lblPhotoPath.Content.ToString().ToUpper();

                                if (lstrUserID == lstrLVUserID)
                                {
                                    // The role shown is replaced with the row's value in its
                                    // original case only when it changed ignoring case, so a
                                    // change of case alone does not rewrite the label.
                                    if (lstrUserType != lstrLVUserType)
                                    {
                                        lUserControlCoauthor.lblType.Content = ldtCoAuthor.Rows[intcount]["role"].ToString();
                                    }
                                    // The photo is downloaded again only when its path changed,
                                    // because SetImage makes a network request.
                                    if (lstrphotoPath != lstrOldPhotoPath)
                                    {
                                        SetImage(ldtCoAuthor.Rows[intcount]["photo"].ToString(), lUserControlCoauthor);
                                    }
                                    // The server statuses EDIT_STARTED and EDIT_PUBLISHED both
                                    // show the "currently editing..." marker; any other status
                                    // collapses it.
                                    if (Convert.ToString(ldtCoAuthor.Rows[intcount]["status"]) == "EDIT_STARTED" || Convert.ToString(ldtCoAuthor.Rows[intcount]["status"]) == "EDIT_PUBLISHED")
                                    {
                                        lUserControlCoauthor.lblStatus.Visibility = Visibility.Visible;
                                        lUserControlCoauthor.lblStatus.Content = "currently editing...";
                                    }
                                    else
                                    {
                                        lUserControlCoauthor.lblStatus.Visibility = Visibility.Collapsed;
                                    }
                                    lbloldCoauthor = true;
                                    break;
                                }
                            }
                            // A row with no matching item is a new author and is appended; the
                            // SortedListview call after this loop puts it in order.
                            if (!lbloldCoauthor)
                            {
                                AddCoAuthor(intcount);
                            }
                        }

                        //To refresh the list view
                        SortedListview(mdtCurrentlyEditingCoauthor);

                        // Removal pass: the index moves forward only when the item's ID is found
                        // among the rows; otherwise the item is removed and the next one shifts
                        // into the same index. Example: items A, B, C with rows for A and C keeps
                        // A (index 1), removes B so C moves to index 1, keeps C (index 2) and
                        // stops.
                        for (int lintCount = 0; lintCount < lstCoauthor.Items.Count; )
                        {
                            string lstrUserID = string.Empty;
                            lUserControlCoauthor = (UC_CoAuthors)(lstCoauthor.Items[lintCount]);
                            lstrUserID = lUserControlCoauthor.lblUserId.Content.ToString().ToUpper();
                            bool lblCoauthor = false;
                            for (int lintDTCount = 0; lintDTCount < ldtCoAuthor.Rows.Count; lintDTCount++)
                            {
                                string lstrCoauthorID = ldtCoAuthor.Rows[lintDTCount]["id"].ToString();
                                if (lstrUserID == lstrCoauthorID)
                                {
                                    lintCount++;
                                    lblCoauthor = true;
                                    break;
                                }
                            }
                            if (!lblCoauthor)
                            {
                                RemoveCoAuthor(lintCount);
                            }
                        }
                    }
                    // Every row sets the add button's visibility, so the last row decides. If rows
                    // say true then false, the button ends up collapsed. A null ldtms_response
                    // throws here and is logged.
                    for (int intCount = 0; intCount < ldtms_response.Rows.Count; intCount++)
                    {
                        if (Convert.ToBoolean(ldtms_response.Rows[intCount]["can_add"]))
                        {
                            btnAdd.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            btnAdd.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  AddCoauthorInListView " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            finally
            {
                // The first time the author list is shown, heights are set from the outer control;
                // later sizing comes from the size and expand handlers.
                if (mdblCoAuthorHeight == 0)
                {
                    SetSocialDashBoardHeight();
                }
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                mdblCoauthorNameWidth = lstCoauthor.ActualWidth;
                Helper.WriteToLogFile("UC_Expander.cs -  AddCoauthorInListView end", LoggingLevel.Debug);
            }
        }

        /// <summary>
        /// Setes Image 
        /// </summary>
        /// <param name="pstrImagePath">string</param>
        /// <param name="lobjUC_CoAuthors">UC_CoAuthors</param>
        public void SetImage(string pstrImagePath, UC_CoAuthors lobjUC_CoAuthors)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  SetImage start", LoggingLevel.Debug);
            try
            {
                string lstrResponse = string.Empty;
                long llngConSpeed = 0;
                // The stream is assigned between BeginInit and EndInit, and EndInit decodes it.
                // Any failure, such as a network or decode error or a missing OfficeDoc, is logged
                // at debug level only and the row keeps its previous image.
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // The request is built from the site URL and the photo path. The session cookies
                // go with the GET below instead of in the path.
                SoldaFenWrapper lobjRequest = new SoldaFenWrapper(false, OfficeDoc.mobjProperties.objSite.URL, pstrImagePath);
                int lintStatus = 0;
                bitmapImage.StreamSource = lobjRequest.GetResponseStream("GET",  string.Empty , OfficeDoc.mobjProperties.objSite.Cookies, out lintStatus, ref lstrResponse, out llngConSpeed);
                bitmapImage.EndInit();
                lobjUC_CoAuthors.imageAuthor.Source = bitmapImage;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  SetImage " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Debug);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  SetImage end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Remove Coauthor
        /// </summary>
        /// <param name="pintIndex">int</param>
        private void RemoveCoAuthor(int pintIndex)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  RemoveCoAuthor start", LoggingLevel.Debug);
            // The index must be valid for lstCoauthor; its only caller passes the index of the
            // item it has just examined.
            lstCoauthor.Items.RemoveAt(pintIndex);
            Helper.WriteToLogFile("UC_Expander.cs -  RemoveCoAuthor end", LoggingLevel.Debug);
        }

        /// <summary>
        /// AddCoAuthor in List oF CoAuhors
        /// </summary>
        /// <param name="pintCount">int</param>
        private void AddCoAuthor(int pintCount)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  AddCoAuthor start", LoggingLevel.Debug);
            UC_CoAuthors lUserControlCoauthor = null;
            DateTime ldtstrt = new DateTime();
            DateTime ldtstop = new DateTime();
            string lstrUrl = string.Empty;
            string lstrPhotoPath = string.Empty;
            // A new row control is created for row pintCount. OfficeDoc is given to it before any
            // label is filled, and it is appended at the end even when the tables below are
            // missing.
            lUserControlCoauthor = new UC_CoAuthors();
            lUserControlCoauthor.OfficeDoc = OfficeDoc;

            // If either table is null, an empty row control is still added to the list.
            if (ldtCoAuthor != null && ldtms_response != null)
            {
                // The full name goes in the ToolTip, and the content is cut to mintTextSize
                // characters. SortedListview, SetCoAuthorsStatus and the resize timer use the
                // ToolTip as the author's full-name key. For example, a 35-character name shows
                // its first 30 characters followed by "...".
                lUserControlCoauthor.lblName.ToolTip = Convert.ToString(ldtCoAuthor.Rows[pintCount]["name"]);
                lUserControlCoauthor.lblName.Content = GetContentToDisplay(Convert.ToString(ldtCoAuthor.Rows[pintCount]["name"]), mintTextSize);
                lUserControlCoauthor.lblType.Content = ldtCoAuthor.Rows[pintCount]["role"].ToString();
                lUserControlCoauthor.lblUserId.Content = ldtCoAuthor.Rows[pintCount]["id"].ToString();
                // can_remove comes from the first response row, so every author row receives the
                // same value.
                lUserControlCoauthor.lblCanRemove.Content = Convert.ToString(ldtms_response.Rows[0]["can_remove"]);
                lUserControlCoauthor.UC_ExpanderControl = this;
                lstrPhotoPath = ldtCoAuthor.Rows[pintCount]["photo"].ToString();
                // The raw photo path is kept on the row so a later merge can tell whether it
                // changed.
                lUserControlCoauthor.lblPhotoPath.Content = lstrPhotoPath;

                // The current user counts as owner when this row's role is OWNER and its email
                // equals the site user ID, both compared uppercased.
                if (ldtCoAuthor.Rows[pintCount]["role"].ToString().ToUpper() == "OWNER" && OfficeDoc.mobjProperties.objSite.UserID.ToUpper() == ldtCoAuthor.Rows[pintCount]["email"].ToString().ToUpper())
                {
                    lblnCheckOwner = true;
                }
                ldtstrt = System.DateTime.Now;
                Helper.WriteToLogFile("Before rendering the image  : " + ldtstrt.ToString(), LoggingLevel.Debug);

                // The photo is loaded through SetImage, which passes the session cookies with the
                // request itself rather than in the photo URL.
                SetImage(lstrPhotoPath, lUserControlCoauthor);
                
                // The profile URL, when the column exists, is stored in the image's DataContext.
                if (ldtCoAuthor.Columns.Contains("user_profile_url"))
                {
                    lUserControlCoauthor.imageAuthor.DataContext = ldtCoAuthor.Rows[pintCount]["user_profile_url"].ToString();
                }
                
                // Without a profile URL, the image shows the plain arrow cursor and no tooltip.
                if (lUserControlCoauthor.imageAuthor.DataContext == null || lUserControlCoauthor.imageAuthor.DataContext.ToString() == string.Empty)
                {
                    lUserControlCoauthor.imageAuthor.Cursor = System.Windows.Input.Cursors.Arrow;
                    lUserControlCoauthor.imageAuthor.ToolTip = null;
                }

                ldtstop = System.DateTime.Now;
                Helper.WriteToLogFile("After rendering the image  : " + (ldtstop - ldtstrt).ToString(), LoggingLevel.Debug);

                if (Convert.ToString(ldtCoAuthor.Rows[pintCount]["status"]) != null)
                {
                    // An author added while editing is marked right away; otherwise the status
                    // label keeps the row control's default state.
                    if (Convert.ToString(ldtCoAuthor.Rows[pintCount]["status"]) == "EDIT_STARTED" || Convert.ToString(ldtCoAuthor.Rows[pintCount]["status"]) == "EDIT_PUBLISHED")
                    {
                        lUserControlCoauthor.lblStatus.Visibility = Visibility.Visible;
                        lUserControlCoauthor.lblStatus.Content = "currently editing...";
                    }
                }
            }
            // Appended at the end; callers reorder afterwards through SortedListview.
            lstCoauthor.Items.Add(lUserControlCoauthor);
            Helper.WriteToLogFile("UC_Expander.cs -  AddCoAuthor end", LoggingLevel.Debug);
        }
        
        /// <summary>
        /// Event is generated whenever userControl is Loaded and used to set the height of the control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  UserControl_Loaded start", LoggingLevel.Debug);
            // Gives the type-ahead box a reference back to this control.
            CoAutherAutoCompleteTextBox.UC_ExpanderControl = this;
            // Creates and starts the timer, so the first refit of names happens half a second
            // after loading.
            StartResizeTimerJob();
            // Calls the size handler directly with null arguments to size the sections at load;
            // the handler does not read its arguments.
            UserControl_SizeChanged(null, null);
            Helper.WriteToLogFile("UC_Expander.cs -  UserControl_Loaded end", LoggingLevel.Debug);
        }

        /// <summary>
        /// when event a expander expaned click in expander ,this method call 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        public void ExpCoAuthor_Expanded_1(object sender, RoutedEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  ExpCoAuthor_Expanded_1 start", LoggingLevel.Debug);
            try
            {

                // Heights are set before the fetch, so the list area already has its size when the
                // rows arrive.
                SetSocialDashBoardHeight();
                // Expanding this section collapses the other two and gives the
                // document-information header its fixed 25-pixel height.
                ExpDocumentInformation.Height = 25;
                ExpDocumentInformation.IsExpanded = false;
                ExpOtherFilesInFolder.IsExpanded = false;
                lstCoauthor.Visibility = Visibility.Visible;
                RibbonClick = string.Empty;
                // The coauthor fetch runs on a thread-pool thread, and its result is applied
                // through the dispatcher. EndInvoke is never called; SetCoAuthorDetails catches
                // and logs its own exceptions.
                FetchCoAuthorDelegate lobjFetchDelegate = new FetchCoAuthorDelegate(SetCoAuthorDetails);

                lobjFetchDelegate.BeginInvoke(null,null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  AddCoauthorInListView " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            finally
            {
                Helper.WriteToLogFile("UC_Expander.cs -  ExpCoAuthor_Expanded_1 end", LoggingLevel.Debug);
            }
        }

        #region Threading
        /// <summary>
        /// Refresh CoAuthorList
        /// </summary>
        public void RefreshCoAuthorList()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  RefreshCoAuthorList start", LoggingLevel.Debug);
             // Same background fetch as on expanding, but it leaves the expanders' state and
             // heights unchanged. The refresh image and SetCoAuthorsStatus use it.
             FetchCoAuthorDelegate lobjFetchDelegate = new FetchCoAuthorDelegate(SetCoAuthorDetails);

                lobjFetchDelegate.BeginInvoke(null,null);
            Helper.WriteToLogFile("UC_Expander.cs -  RefreshCoAuthorList end", LoggingLevel.Debug);
        }


        private delegate void FetchCoAuthorDelegate();
        

        public void SetCoAuthorStatus(DataTable pdtCoAuthorsStatus)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  SetCoAuthorStatus start", LoggingLevel.Debug);
            // May be called from any thread. The table is handed to SetCoAuthorsStatus on the UI
            // thread at default priority.
            this.Dispatcher.BeginInvoke(new SetCoAuthorsStatusDelegate(SetCoAuthorsStatus), pdtCoAuthorsStatus );
            Helper.WriteToLogFile("UC_Expander.cs -  SetCoAuthorStatus end", LoggingLevel.Debug);
        }

        private delegate void SetCoAuthorsStatusDelegate(DataTable pdtCoAuthorsStatus);
        /// <summary>
        /// Sets currently editing coauthor in the list view
        /// </summary>
        /// <param name="pdtCoAuthorsStatus"></param>
        ///
        private void SetCoAuthorsStatus(DataTable pdtCoAuthorsStatus)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  SetCoAuthorsStatus start", LoggingLevel.Debug);

            // Nothing changes when the document is not editable; GetFileInformation sets
            // mblnCanEdit from the role table's can_edit value.
            if (!OfficeDoc.mblnCanEdit)
            {
                return;
            }

            UC_CoAuthors lobjCoAuthors = null;
            DataTable ldtcurrentlyEditing = pdtCoAuthorsStatus;
            // Setting Sort on the caller's DefaultView leaves that sort in place on the caller's
            // table; ToTable then gives a copy ordered by coauther_name.
            DataView lobjView = ldtcurrentlyEditing.DefaultView;
            lobjView.Sort = "coauther_name";
            ldtcurrentlyEditing = lobjView.ToTable();

            DataTable ldtCoauthorName = new DataTable();

            List<string> lobjList = new List<string>();

            bool lblRefreshCoauthorList = false;
            try
            {
                // More editors than listed authors means the list is out of date, so a full
                // refresh is scheduled after this pass.
                if (lstCoauthor.Items.Count < ldtcurrentlyEditing.Rows.Count)
                {
                    lblRefreshCoauthorList = true;
                }
                else
                {
                    //Code - To check whether the online coauthor in the online coauthor list.
                    bool lblIscoauthorOnline = false;

                    // Otherwise a refresh is also scheduled as soon as one editor name matches no
                    // row's ToolTip (full name); the first miss ends the search.
                    for (int intCount = 0; intCount < ldtcurrentlyEditing.Rows.Count; intCount++)
                    {
                        lblIscoauthorOnline = false;
                        for (int intlstCount = 0; intlstCount < lstCoauthor.Items.Count; intlstCount++)
                        {
                            lobjCoAuthors = (UC_CoAuthors)(lstCoauthor.Items[intlstCount]);
                            if (((Convert.ToString(ldtcurrentlyEditing.Rows[intCount]["coauther_name"]) == Convert.ToString(lobjCoAuthors.lblName.ToolTip))))
                            {
                                lblIscoauthorOnline = true;
                                break;
                            }
                        }
                        if (!lblIscoauthorOnline)
                        {
                            lblRefreshCoauthorList = true;
                            break;
                        }
                    }
                }
                // Status pass: every row whose full name appears among the editors gets the
                // visible marker, and every other row has its status cleared and hidden.
                for (int intCount = 0; intCount < lstCoauthor.Items.Count; intCount++)
                {
                    bool lblCoauthor = false;
                    lobjCoAuthors = (UC_CoAuthors)(lstCoauthor.Items[intCount]);
                    for (int i = 0; i < ldtcurrentlyEditing.Rows.Count; i++)
                    {
                        if (Convert.ToString(ldtcurrentlyEditing.Rows[i]["coauther_name"]) == Convert.ToString(lobjCoAuthors.lblName.ToolTip))
                        {
                            lblCoauthor = true;
                            if (lobjCoAuthors.lblStatus.Content != "currently editing...")
                            {
                                lobjCoAuthors.lblStatus.Content = "currently editing...";
                                lobjCoAuthors.lblStatus.Visibility = Visibility.Visible;
                                lobjList.Add(Convert.ToString(ldtcurrentlyEditing.Rows[i]["coauther_name"]));
                                break;
                            }
                        }
                    }
                    if (!lblCoauthor)
                    {
                        lblCoauthor = false;
                        lobjCoAuthors.lblStatus.Content = string.Empty;
                        lobjCoAuthors.lblStatus.Visibility = Visibility.Hidden;
                    }
                }
                // The rows are reordered so editors come first in the sorted table's name order.
                SortedListview(ldtcurrentlyEditing);
                // The refresh starts after the reorder; its AddCoauthorInListView later merges in
                // any missing authors and reorders again.
                if (lblRefreshCoauthorList)
                {
                    RefreshCoAuthorList();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  AddCoauthorInListView " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  SetCoAuthorsStatus end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Sorted the current editing coauthor and co authorlist
        /// </summary>
        /// <param name="pdtCoauthorList"></param>
        private void SortedDatatable(DataTable pdtCoauthorList)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  SortedDatatable start", LoggingLevel.Debug);
            DataTable ldtCurrentlyEditing = new DataTable();
            DataTable ldtOffline = new DataTable();
            // Clone copies only the columns, so both tables start empty with the author table's
            // schema.
            ldtCurrentlyEditing = ldtCoAuthor.Clone();
            ldtOffline = ldtCoAuthor.Clone();
            try
            {
                // Copies each author row whose name equals some editor's coauther_name into
                // ldtCurrentlyEditing; an author who matches two editor rows is copied twice.
                for (int i = 0; i < pdtCoauthorList.Rows.Count; i++)
                {
                    for (int j = 0; j < ldtCoAuthor.Rows.Count; j++)
                    {
                        if ((Convert.ToString(pdtCoauthorList.Rows[i]["coauther_name"]) == Convert.ToString(ldtCoAuthor.Rows[j]["name"])))
                        {
                            ldtCurrentlyEditing.ImportRow(ldtCoAuthor.Rows[j]);
                        }
                    }
                }

                // An author row is copied into ldtOffline once for every editor row whose name
                // differs from it. With editors X and Y, an author named X is copied once (for Y),
                // and an author matching neither is copied twice.
                for (int j = 0; j < pdtCoauthorList.Rows.Count; j++)
                {
                    for (int i = 0; i < ldtCoAuthor.Rows.Count; i++)
                    {
                        if ((Convert.ToString(pdtCoauthorList.Rows[j]["coauther_name"]) != Convert.ToString(ldtCoAuthor.Rows[i]["name"])))
                        {
                            ldtOffline.ImportRow(ldtCoAuthor.Rows[i]);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  SortedDatatable " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  SortedDatatable end", LoggingLevel.Debug);
        }
        
        
        /// <summary>
        /// Sorted data coauthor List
        /// </summary>
        /// <param name="pstrStatusofUser">string</param>
        /// <param name="pdtCoauthorData">DataTable</param>
        private void AddSortedData(string pstrStatusofUser, DataTable pdtCoauthorData)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  AddSortedData start", LoggingLevel.Debug);
            try
            {
                UC_CoAuthors lUserControlCoauthor = null;
                if (ldtCoAuthor == null) { return; }
                // pdtCoauthorData supplies only the number of passes; the values compared are read
                // from ldtCoAuthor at the same indices.
                for (int intRow = 0; intRow < pdtCoauthorData.Rows.Count; intRow++)
                {
                    string lstrUserID = ldtCoAuthor.Rows[intRow]["id"].ToString().ToUpper();
                    string lstrUserType = ldtCoAuthor.Rows[intRow]["role"].ToString().ToUpper();
                    string lstrphotoPath = ldtCoAuthor.Rows[intRow]["photo"].ToString().ToUpper();
                    string lstrLVUserID = string.Empty;
                    string lstrLVUserType = string.Empty;
                    string lstrUrl = string.Empty;

                    // As in the merge pass, the role and photo of the matching row are updated,
                    // but no rows are added or removed here.
                    for (int lintCount = 0; lintCount < lstCoauthor.Items.Count; lintCount++)
                    {
                        lUserControlCoauthor = (UC_CoAuthors)(lstCoauthor.Items[lintCount]);
                        lstrLVUserID = lUserControlCoauthor.lblUserId.Content.ToString().ToUpper();
                        lstrLVUserType = lUserControlCoauthor.lblType.Content.ToString().ToUpper();
                        lstrOldPhotoPath = lUserControlCoauthor.lblPhotoPath.Content.ToString().ToUpper();
                        if (lstrUserID == lstrLVUserID)
                        {
                            if (lstrUserType != lstrLVUserType)
                            {
                                lUserControlCoauthor.lblType.Content = ldtCoAuthor.Rows[intRow]["role"].ToString();
                            }
                            if (lstrphotoPath != lstrOldPhotoPath)
                            {
                                SetImage(ldtCoAuthor.Rows[intRow]["photo"].ToString(), lUserControlCoauthor);
                            }
                            break;
                        }
                    }//End for
                }//End for
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  SortedDatatable " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  AddSortedData end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Sorted the List view coauthorList
        /// </summary>
        /// <param name="ldtSortedCoauthorList">DataTable</param>
        private void SortedListview(DataTable ldtSortedCoauthorList)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  SortedListview start", LoggingLevel.Debug);

            UC_CoAuthors lUserCoauthor = null;
            // The items are split into two lists by their status text. Rows with the "currently
            // editing..." marker go to the editing list and all others to the offline list, and
            // both are rebuilt in order below.
            List<object> objListOffline = new List<object>();
            List<object> objCurrentlyEditingOnboarding = new List<object>();
            List<object> objListOnboarding = new List<object>();
            List<object> objCurrentlyEditingOffline = new List<object>();
            try
            {
                foreach (object  lobjCoAuthor in lstCoauthor.Items)
                {
                    lUserCoauthor = new UC_CoAuthors();
                    lUserCoauthor = lobjCoAuthor as UC_CoAuthors;
                    if ((Convert.ToString(lUserCoauthor.lblStatus.Content)) == "currently editing...")
                    {
                        objCurrentlyEditingOffline.Add(lUserCoauthor);
                    }
                    else
                    {
                        objListOffline.Add(lUserCoauthor);
                    }
                }

                // The same row controls are added back below, so their images and labels are kept
                // while only their order changes.
                lstCoauthor.Items.Clear();

                #region Addcurrenteditcoauthot
                // With editor data, editors are taken in the table's row order, matched by trimmed
                // coauther_name against the trimmed ToolTip. An editing row that matches no table
                // row is not added back.
                if (ldtSortedCoauthorList != null && ldtSortedCoauthorList.Rows.Count>0)
                {
                    for (int i = 0; i < ldtSortedCoauthorList.Rows.Count; i++)
                    {
                        foreach (object lobjLVControl in objCurrentlyEditingOffline)
                        {
                            lUserCoauthor = new UC_CoAuthors();
                            lUserCoauthor = lobjLVControl as UC_CoAuthors;
                            if (Convert.ToString(ldtSortedCoauthorList.Rows[i]["coauther_name"]).Trim() == lUserCoauthor.lblName.ToolTip.ToString().Trim())
                            {
                                objCurrentlyEditingOnboarding.Add(lUserCoauthor);
                                break;
                            }
                           
                        }
                       
                    }
                }
                else 
                {
                   // With no editor data, the editing rows keep the order they had in the list.
                   objCurrentlyEditingOnboarding = objCurrentlyEditingOffline;
                }
                #endregion

                #region Add Sorted Offline Data
                // Offline rows follow ldtCoAuthor's name order and are matched by trimmed full
                // name. A row with no match, or every offline row when ldtCoAuthor is null, is
                // left out. Example: Carl and Bob editing, Ann offline, no editor table, authors
                // sorted Ann, Bob, Carl gives the final order Carl, Bob, Ann.
                if (ldtCoAuthor != null)
                {
                    for (int i = 0; i < ldtCoAuthor.Rows.Count; i++)
                    {
                        foreach (object lobjLVControl in objListOffline)
                        {
                            lUserCoauthor = new UC_CoAuthors();
                            lUserCoauthor = lobjLVControl as UC_CoAuthors;
                            if (Convert.ToString(ldtCoAuthor.Rows[i]["name"]).Trim() == lUserCoauthor.lblName.ToolTip.ToString().Trim())
                            {
                                objListOnboarding.Add(lUserCoauthor);
                                break;
                            }
                        }
                    }
                }

                #endregion

                foreach (object lobjLVControl in objListOnboarding)
                {
                    objCurrentlyEditingOnboarding.Add(lobjLVControl);
                }

                // If two author rows share a name, the same control is collected twice; the
                // Contains check adds it only once.
                foreach (object lobjLVControl in objCurrentlyEditingOnboarding)
                {
                    if (!lstCoauthor.Items.Contains(lobjLVControl))
                    {
                        lstCoauthor.Items.Add(lobjLVControl);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander -  SortedListview " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  SortedListview end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Splits the coauthors into currently editing and offline tables
        /// </summary>
        /// <param name="plstCoauthorName">List of coauthor names</param>
        private void AddInDatatable(List<string> plstCoauthorName)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  AddInDatatable start", LoggingLevel.Debug);
            DataTable ldtCurrentlyEditing = new DataTable();
            DataTable ldtOffline = new DataTable();

            ldtCurrentlyEditing = ldtCoAuthor.Clone();
            try
            {
              // Both branches break, so for each name only the first author row is compared. It
              // goes to ldtCurrentlyEditing on a match and to ldtOffline otherwise.
              foreach(string lstrUserName in plstCoauthorName)
              {
                  for (int i = 0; i < ldtCoAuthor.Rows.Count; i++)
                  {
                      if (lstrUserName == Convert.ToString(ldtCoAuthor.Rows[i]["name"]))
                      {
                          ldtCurrentlyEditing.ImportRow(ldtCoAuthor.Rows[i]);
                          break;
                      }
                      else
                      {
                          ldtOffline.ImportRow(ldtCoAuthor.Rows[i]);
                          break;
                      }
                  }
              }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  FillFileInformation " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  AddInDatatable end", LoggingLevel.Debug);
        }
        
        private delegate void FileInformationDelegate();
        /// <summary>
        /// Runs on the UI thread, either queued by GetFileInformation or called at the end of
        /// fillFileInfoFromRecent. The fields it fills are written to ToolTips, and the resize
        /// timer copies them into the visible text at a width that fits.
        /// </summary>
        private void FillFileInformation()
        {
            Helper.WriteToLogFile("UC_Expander.cs-  FillFileInformation start", LoggingLevel.Debug);
            this.Cursor = System.Windows.Input.Cursors.Wait;

            try{
            string lstrFileName = string.Empty;
            // DataSet table names are matched without regard to case when no exact-case match
            // exists, so "File" here and "file" in GetFileInformation reach the same table. A null
            // dsFileDetasils throws, is logged, and the finally block still runs.
            if (dsFileDetasils.Tables["File"] != null && dsFileDetasils.Tables["File"].Rows.Count > 0)
            {
                lstrFileName = Convert.ToString(dsFileDetasils.Tables["File"].Rows[0]["FileName"]);
                // The title is the text before the first dot, so "plan.v2.docx" gives "plan".
                string[] larrTitle = lstrFileName.Split('.');
                this.UC_DocumentInformation.txtTitle.ToolTip = larrTitle[0].ToString();
                
                #region     Checking for the Document
                this.UC_DocumentInformation.txtFileName.ToolTip = Convert.ToString(dsFileDetasils.Tables["File"].Rows[0]["FileName"]);
                #endregion

                this.UC_DocumentInformation.lblEditedBy.Content = Convert.ToString(dsFileDetasils.Tables["File"].Rows[0]["Uploader_Name"]);
                // Link and path are updated only when their columns exist; otherwise their
                // ToolTips keep their previous values.
                if (dsFileDetasils.Tables["File"].Columns.Contains("mlink"))
                {
                    this.UC_DocumentInformation.txtLink.ToolTip = Convert.ToString(dsFileDetasils.Tables["File"].Rows[0]["mlink"]);
                }
                if (dsFileDetasils.Tables["File"].Columns.Contains("path"))
                {
                    Connector lobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                    this.UC_DocumentInformation.txtPath.ToolTip = lobjConnector.GetSpecialCharactersFromString(dsFileDetasils.Tables["File"].Rows[0]["path"].ToString().Trim());
                }

                // The version label changes only when the local version number equals the server's
                // version_no. "0" is shown as "Initial Version"; otherwise the label keeps its
                // earlier content.
                if (OfficeDoc.mobjProperties.VersionNo == dsFileDetasils.Tables["File"].Rows[0]["version_no"].ToString())
                {
                    if (Convert.ToString(dsFileDetasils.Tables["File"].Rows[0]["ui_version_no"]).Trim() == "0")
                    {
                        this.UC_DocumentInformation.lblVersion.Content = "Initial Version";
                    }
                    else
                    {
                        this.UC_DocumentInformation.lblVersion.Content = Convert.ToString(dsFileDetasils.Tables["File"].Rows[0]["ui_version_no"]);
                    }
                }
                this.UC_DocumentInformation.txtDescrioptions.Text = Convert.ToString(dsFileDetasils.Tables["File"].Rows[0]["Description"]);
                // updated_at is read as a 64-bit number and converted by Helper.GetDateTime, then
                // compared with the local clock.
                DateTime ldtUpdatedAt = Helper.GetDateTime(Convert.ToInt64(dsFileDetasils.Tables["File"].Rows[0]["updated_at"]));
                if (ldtUpdatedAt.Date == System.DateTime.Now.Date)
                {
                    TimeSpan ldtDT = System.DateTime.Now.Subtract(ldtUpdatedAt);
                    // Same-day times use the hours component of the difference first. 2 h 15 min
                    // gives "2 hours ago", 1 h gives "1 hours ago", 1 min 30 s gives "1 minute
                    // ago", 5 min gives "5 minutes ago", and under a minute gives "a moment ago".
                    if (ldtDT.Hours>0)
                    {
                        this.UC_DocumentInformation.lblLastEditedon.Content = ldtDT.Hours + " hours ago";
                    }
                    else if (ldtDT.Minutes == 1)
                    {
                        this.UC_DocumentInformation.lblLastEditedon.Content = ldtDT.Minutes + " minute ago";
                    }
                    else if (ldtDT.Minutes > 1)
                    {
                        this.UC_DocumentInformation.lblLastEditedon.Content = ldtDT.Minutes + " minutes ago";
                    }
                    else
                    {
                        this.UC_DocumentInformation.lblLastEditedon.Content = "a moment ago";
                    }
                }
                else
                {
                    // Other days show 12-hour time with AM/PM, then the abbreviated month, day and
                    // four-digit year.
                    this.UC_DocumentInformation.lblLastEditedon.Content = ldtUpdatedAt.ToString("hh:mm tt, MMM dd, yyyy");
                }
            }//End If
             } 
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  FillFileInformation " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
             }
            finally
            {
                // Restarting the timer makes the next tick copy the new ToolTips into fitted text.
                // Clearing dsFileDetasils keeps the next fill from reusing this response.
                if (mobjResizeTimer != null)
                {
                    mobjResizeTimer.Start();
                }
                dsFileDetasils = null;
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                SetDocumentInformationExpanderHeight();
                }
            Helper.WriteToLogFile("UC_Expander.cs-  FillFileInformation end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Used when user click or Reload File
        /// </summary>

        private delegate void GetFileInformationDataDelegate();

        public void ExpDocumentInformation_Expanded(object sender, RoutedEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  ExpDocumentInformation_Expanded start", LoggingLevel.Debug);
            try
            {

                // Heights are set before fetching. The other two sections collapse, and the
                // details are fetched on a thread-pool thread and shown through the dispatcher.
                SetDocumentInformationExpanderHeight();
                ExpOtherFilesInFolder.IsExpanded = false;
                ExpCoAuthor.IsExpanded = false;
                RibbonClick = string.Empty;
                GetFileInformationDataDelegate lobjGetFileInformationDataDelegate = new GetFileInformationDataDelegate(GetFileInformation);

                lobjGetFileInformationDataDelegate.BeginInvoke(null,null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  ExpDocumentInformation_Expanded " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            finally
            {
                Helper.WriteToLogFile("UC_Expander.cs -  ExpDocumentInformation_Expanded end", LoggingLevel.Debug);
            }
        }
        #endregion

        /// <summary>
        /// Used when user save the current file
        /// </summary>
        public void RefreshDocumentInformation()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  RefreshDocumentInformation start", LoggingLevel.Debug);
             // Same background fetch as on expanding, without changing which sections are
             // expanded.
             GetFileInformationDataDelegate lobjGetFileInformationDataDelegate = new GetFileInformationDataDelegate(GetFileInformation);

                lobjGetFileInformationDataDelegate.BeginInvoke(null,null);
            Helper.WriteToLogFile("UC_Expander.cs -  RefreshDocumentInformation end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Get File Information
        /// </summary>
        public void GetFileInformation()
        {
            // Runs on a thread-pool thread. It copies the server's values into OfficeDoc's
            // properties before queuing the fill, so the recent-list path reads up-to-date values.
            Helper.WriteToLogFile("UC_Expander.cs-  GetFileInformation start", LoggingLevel.Debug);

            try
            {
                Connector lobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);	//call to Connector
                dsFileDetasils = lobjConnector.GetFileDetails(OfficeDoc.mobjProperties.ID, OfficeDoc.mobjProperties.objSite.Cookies); // get file details
                // can_edit from the first role row becomes OfficeDoc.mblnCanEdit, which
                // SetCoAuthorsStatus checks before showing editors.
                if (dsFileDetasils.Tables.Contains("role"))
                {
                    DataTable ldtRole = dsFileDetasils.Tables["role"];
                    if (ldtRole.Columns.Contains("can_edit"))
                    {
                        OfficeDoc.mblnCanEdit = Convert.ToBoolean(ldtRole.Rows[0]["can_edit"]);
                    }
                }
                if (dsFileDetasils.Tables.Contains("file") && OfficeDoc.mobjProperties != null)
                {
                    DataTable ldtCoauthoFileDetailsList = dsFileDetasils.Tables["file"];
                    // The local version number is filled only while it is empty, so the first
                    // value received stays as the baseline that FillFileInformation compares
                    // against.
                    if (ldtCoauthoFileDetailsList.Columns.Contains("version_no") && OfficeDoc.mobjProperties.VersionNo == string.Empty)
                    {
                        OfficeDoc.mobjProperties.VersionNo = ldtCoauthoFileDetailsList.Rows[0]["version_no"].ToString();
                    }
                    if (ldtCoauthoFileDetailsList.Columns.Contains("short_url"))
                    {
                        OfficeDoc.mobjProperties.ShortURL = ldtCoauthoFileDetailsList.Rows[0]["short_url"].ToString();
                    }
                    if (ldtCoauthoFileDetailsList.Columns.Contains("uploader_name"))
                    {
                        OfficeDoc.mobjProperties.LastModifiedBy = ldtCoauthoFileDetailsList.Rows[0]["uploader_name"].ToString();
                    }
                    if (ldtCoauthoFileDetailsList.Columns.Contains("updated_at"))
                    {
                        // UpdatedAt and LastModifiedOn both receive the raw updated_at text;
                        // fillFileInfoFromRecent later parses UpdatedAt as a number.
                        OfficeDoc.mobjProperties.UpdatedAt = ldtCoauthoFileDetailsList.Rows[0]["updated_at"].ToString();
                        OfficeDoc.mobjProperties.LastModifiedOn = ldtCoauthoFileDetailsList.Rows[0]["updated_at"].ToString();
                    }
                    if (ldtCoauthoFileDetailsList.Columns.Contains("description"))
                    {
                        OfficeDoc.mobjProperties.Description = ldtCoauthoFileDetailsList.Rows[0]["description"].ToString();
                    }
                }

                #region send details to method FillFileInformation
                // Documents opened from the recent list are shown through fillFileInfoFromRecent,
                // which also calls FillFileInformation at its end.
                if (!OfficeDoc.mblnIsFileFromRecentList)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new FileInformationDelegate(FillFileInformation));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new FileInformationDelegate(fillFileInfoFromRecent));
                }
                #endregion

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  GetFileInformation() " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs-  GetFileInformation end", LoggingLevel.Debug);
        }


        /// <summary>
        /// if when file open from the recent file list
        /// then OfficeDoc.mobjProperties has a loaded value
        /// so by using this values the document information is loaded
        /// </summary>
        /// 
        public void fillFileInfoFromRecent() 
        {
            Helper.WriteToLogFile("UC_Expander.cs-  fillFileInfoFromRecent start", LoggingLevel.Debug);
            try
            {
                // Fills the labels from OfficeDoc's stored properties first. FillFileInformation,
                // called at the end, then rewrites the same fields from dsFileDetasils when its
                // File table has rows.
                if (OfficeDoc.mobjProperties != null)
                {
                    this.UC_DocumentInformation.txtTitle.ToolTip = OfficeDoc.mobjProperties.FileName.Trim().Split('.')[0];
                    this.UC_DocumentInformation.txtFileName.ToolTip = OfficeDoc.mobjProperties.FileName.Trim();
                    this.UC_DocumentInformation.lblEditedBy.Content = OfficeDoc.mobjProperties.LastModifiedBy.Trim();
                    // A stored version number of "0" is shown as "Initial Version", as in
                    // FillFileInformation.
                    if (OfficeDoc.mobjProperties.VersionNo.Trim() == "0")
                    {
                        this.UC_DocumentInformation.lblVersion.Content = "Initial Version";
                    }
                    else 
                    {
                        this.UC_DocumentInformation.lblVersion.Content = OfficeDoc.mobjProperties.VersionNo.Trim();
                    }
                    this.UC_DocumentInformation.txtDescrioptions.Text = OfficeDoc.mobjProperties.Description.Trim();
                    DateTime ldtUpdatedAt = Helper.GetDateTime(Convert.ToInt64(OfficeDoc.mobjProperties.UpdatedAt));

                    // Same relative-time rules as FillFileInformation: hours, then one minute,
                    // then minutes, then "a moment ago" for today, otherwise a full date and time.
                    if (ldtUpdatedAt.Date == System.DateTime.Now.Date)
                    {
                        TimeSpan ldtDT = System.DateTime.Now.Subtract(ldtUpdatedAt);
                        if (ldtDT.Hours > 0)
                        {
                            this.UC_DocumentInformation.lblLastEditedon.Content = ldtDT.Hours + " hours ago";
                        }
                        else if (ldtDT.Minutes == 1)
                        {
                            this.UC_DocumentInformation.lblLastEditedon.Content = ldtDT.Minutes + " minute ago";
                        }
                        else if (ldtDT.Minutes > 1)
                        {
                            this.UC_DocumentInformation.lblLastEditedon.Content = ldtDT.Minutes + " minutes ago";
                        }
                        else
                        {
                            this.UC_DocumentInformation.lblLastEditedon.Content = "a moment ago";
                        }
                    }
                    else
                    {
                        this.UC_DocumentInformation.lblLastEditedon.Content = ldtUpdatedAt.ToString("hh:mm tt, MMM dd, yyyy");
                    }
                    FillFileInformation();
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs-  fillFileInfoFromRecent " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            Helper.WriteToLogFile("UC_Expander.cs-  fillFileInfoFromRecent end", LoggingLevel.Debug);
        }
        /// <summary>
        /// Creates the Coauthor UserControl
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  btnAdd_Click start", LoggingLevel.Debug);
            try
            {
                // The button works as a two-state toggle keyed on its text. In the first state,
                // lstCoauthor is made 40 pixels shorter to make room for the entry box, and the
                // placeholder text is shown.
                if (Convert.ToString(btnAdd.Content) == "Add Co-authors")
                {
                    lstCoauthor.Height = lstCoauthor.ActualHeight - 40;
                    txtUserList.Visibility = Visibility.Visible;
                    txtUserList.Text = "Enter name or email address";
                    btnAdd.Content = "Done";
                }
                else if (Convert.ToString(btnAdd.Content) == "Done")
                {
                    CoAuthor lobjCoauthor = null;
                    Connector lobjConnector = null;
                    CoauthorNameWithPermissionList lobjCoAuthorUser = null;


                    // Only server documents submit invitations. For other documents the entry box
                    // stays visible and the button keeps "Done"; only the heights are reset.
                    if (OfficeDoc.mblnIsServerDocument)
                    {
                        if (lstCoauthorNameList.Items.Count > 0)
                        {
                            // One entry per pending invitee row, in list order.
                            CoAuthor[] larrCoAuthor = new CoAuthor[lstCoauthorNameList.Items.Count];
                            for (int intCount = 0; intCount < lstCoauthorNameList.Items.Count; intCount++)
                            {
                                // Each entry starts with the signed-in user's ID and name; the
                                // invitee's ID, role and email are written over it below.
                                lobjCoauthor = new CoAuthor(OfficeDoc.mobjProperties.objSite.UserID, OfficeDoc.mobjProperties.objSite.UserName);
                                lobjCoAuthorUser = ((CoauthorNameWithPermissionList)lstCoauthorNameList.Items[intCount]);
                                // Only rows picked from suggestions carry an ID. Free-typed rows
                                // have an empty ID and keep the constructor's value, and a
                                // non-numeric ID throws here and is logged.
                                if (lobjCoAuthorUser.lblUserId.Content != null && Convert.ToString(lobjCoAuthorUser.lblUserId.Content) != string.Empty)
                                {
                                    lobjCoauthor.UserID = Convert.ToInt32(lobjCoAuthorUser.lblUserId.Content);
                                }
                                // The role is the text shown in the row's permission combo box.
                                string lstrRole = lobjCoAuthorUser.cmbAccessPermission.SelectionBoxItem.ToString();
                                lobjCoauthor.Role = lstrRole;
                                // The email sent is the row's full typed or picked text held in
                                // its ToolTip.
                                lobjCoauthor.EmailID = lobjCoAuthorUser.lblUserName.ToolTip.ToString().Trim();
                                larrCoAuthor[intCount] = lobjCoauthor;
                            }
                            string lstrResult = string.Empty;
                            lobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);	//Calls to connector
                            // This call runs synchronously on the UI thread; the form is then
                            // reset whatever the result.
                            lstrResult = lobjConnector.AddCoAuthors(OfficeDoc.mobjProperties.ID, larrCoAuthor, OfficeDoc.mobjProperties.objSite.Cookies);	//Add CoauthorsListView

                            lstCoauthorNameList.Items.Clear();
                            txtUserList.Visibility = Visibility.Collapsed;
                            lstCoauthorNameList.Visibility = Visibility.Hidden;
                            btnAdd.Content = "Add Co-authors";
                            // Only a result of "OK" (case-insensitive) reloads the coauthor list.
                            // That reload also runs on this thread and queues its list update.
                            if (lstrResult.ToUpper() == "OK")
                            {
                                SetCoAuthorDetails();
                            }
                        }
                        else
                        {
                            txtUserList.Visibility = Visibility.Collapsed;
                            lstCoauthorNameList.Visibility = Visibility.Hidden;
                            btnAdd.Content = "Add Co-authors";
                        }
                    }

                    SetSocialDashBoardHeight();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  btnAdd_Click() " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            finally
            {
                Helper.WriteToLogFile("UC_Expander.cs -  btnAdd_Click end", LoggingLevel.Debug);
            }
        }
        /// <summary>
        /// Method use to close add coauther Grid
        /// created on 11/7/12
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void imgDeleteCoAuthor_MouseLeftButtonUp(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  imgDeleteCoAuthor_MouseLeftButtonUp start", LoggingLevel.Debug);
            try
            {
                System.Windows.Controls.Image img = (System.Windows.Controls.Image)sender;
                // Removes the invitee row currently selected in lstCoauthorNameList.
                lstCoauthorNameList.Items.RemoveAt(lstCoauthorNameList.SelectedIndex);

                // With no invitees left, the list hides and lstCoauthor is resized to the full
                // height minus 40 pixels for the entry box that is still shown.
                if (lstCoauthorNameList.Items.Count == 0)
                {
                    lstCoauthorNameList.Visibility = Visibility.Collapsed;
                    SetSocialDashBoardHeight();
                    lstCoauthor.Height = lstCoauthor.Height - 40;
                    mintCount = 0;
                }
                else if (lstCoauthorNameList.ActualHeight < lstCoauthorNameList.MaxHeight)
                {
                    // Below maximum height, one 28-pixel row height is given back, matching the 28
                    // pixels taken when a row was added.
                    mintCount = 0;
                    lstCoauthor.Height = lstCoauthor.ActualHeight + 28;
                }
                else if (mintCount == 0)
                {
                    // At maximum height the list does not shrink when a row is removed, so
                    // lstCoauthor gains 4 pixels only once, guarded by mintCount.
                    mintCount = 1;
                    lstCoauthor.Height = lstCoauthor.Height + 4;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  imgDeleteCoAuthor_MouseLeftButtonUp " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  imgDeleteCoAuthor_MouseLeftButtonUp end", LoggingLevel.Debug);
        }
        #region OtherFilesInFolder
        private delegate void FillOtherFilesInfolderDelegate();

        /// <summary>
        /// Event is generated whenever Other files in folder is Expanded and used to get other files in folder 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExpOtherFilesInFolder_Expanded(object sender, RoutedEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  ExpOtherFilesInFolder_Expanded start", LoggingLevel.Debug);
            try
            {
                // The wait cursor shows only on a first load; FillOtherFilesInfolder resets it in
                // its finally block.
                if (lstOtherFileDetails.Items.Count == 0)
                {
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                }
                ExpDocumentInformation.IsExpanded = false;
                ExpCoAuthor.IsExpanded = false;
                ExpDocumentInformation.Height = 25;
                // The related files are fetched on a thread-pool thread and shown through the
                // dispatcher.
                GetOtherFilesInFolderDataDelegate lobjGetOtherFilesInFolderDelegate = new GetOtherFilesInFolderDataDelegate(GetOtherFilesInFolderData);

                lobjGetOtherFilesInFolderDelegate.BeginInvoke(null,null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  ExpOtherFilesInFolder_Expanded " + ex.Message + ex.StackTrace, LoggingLevel.Error, true);
            }
            finally
            {
                Helper.WriteToLogFile("UC_Expander.cs -  ExpOtherFilesInFolder_Expanded end", LoggingLevel.Debug);
            }
        }


        private delegate void GetOtherFilesInFolderDataDelegate();

        /// <summary>
        /// Used when user click on other Files inFolder
        /// </summary>
        public void RefreshOtherFilesInFolder()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  RefreshOtherFilesInFolder start", LoggingLevel.Debug);
             // Same background fetch as on expanding, without changing which sections are
             // expanded.
             GetOtherFilesInFolderDataDelegate lobjGetOtherFilesInFolderDataDelegate = new GetOtherFilesInFolderDataDelegate(GetOtherFilesInFolderData);

                lobjGetOtherFilesInFolderDataDelegate.BeginInvoke(null,null);
            Helper.WriteToLogFile("UC_Expander.cs -  RefreshOtherFilesInFolder end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Get Other files in folder
        /// </summary>
        public void GetOtherFilesInFolderData()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  GetOtherFilesInFolderData start", LoggingLevel.Debug);
            string lstrApplicationType = string.Empty;
            try
            {
                #region Get Related Files
                // The host application type is mapped to the name the server expects; any other
                // type sends an empty string.
                if (mobjOfficeDoc.mobjApplication.mobjApplicationType == ApplicationType.PowerPoint)
                {
                    lstrApplicationType = "PowerPoint";
                }
                else if (mobjOfficeDoc.mobjApplication.mobjApplicationType == ApplicationType.Excel)
                {
                    lstrApplicationType = "Excel";
                }
                else if (mobjOfficeDoc.mobjApplication.mobjApplicationType == ApplicationType.Word)
                {
                    lstrApplicationType = "Word";
                }

                Connector objConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                dsRelatedFiles = objConnector.GetRelatedFiles(OfficeDoc.mobjProperties.ID, OfficeDoc.mobjProperties.objSite.Cookies, lstrApplicationType);
                #endregion

                // The list is filled on the UI thread from dsRelatedFiles.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new FillOtherFilesInfolderDelegate(FillOtherFilesInfolder));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  GetOtherFilesInFolderData() " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  GetOtherFilesInFolderData end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Trim string
        /// </summary>
        /// <param name="pstrFullFileName"></param>
        /// <param name="pintLength"></param>
        /// <returns></returns>
        private string GetContentToDisplay(string pstrFullFileName, int pintLength)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  GetContentToDisplay start", LoggingLevel.Debug);
            string lstrShortFullName = string.Empty;
            // Text up to pintLength characters is returned unchanged. Longer text keeps its first
            // pintLength characters and gets "..." added, so 31 characters with a limit of 30
            // become 33 characters.
            if (pstrFullFileName.Length <= pintLength)
            {
                lstrShortFullName = pstrFullFileName;
            }
            else
            {
                lstrShortFullName = pstrFullFileName.Substring(0, pintLength) + "...";
            }
            Helper.WriteToLogFile("UC_Expander.cs -  GetContentToDisplay end", LoggingLevel.Debug);
            return lstrShortFullName;
        }

        /// <summary>
        /// When other file information is load then this function call
        /// to fill the file information into other file control
        /// </summary>
        private void FillOtherFilesInfolder()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  FillOtherFilesInfolder start", LoggingLevel.Debug);
            this.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                // A null dsRelatedFiles throws here and is logged; the finally block still resets
                // the cursor.
                mdtRelatedFilesInFolder = dsRelatedFiles.Tables["Files"];
                if (lstOtherFileDetails.Items.Count > 0)
                {
                    // If the first item is not a file row, the list holds something else and is
                    // cleared before filling.
                    if (!(lstOtherFileDetails.Items[0] is UC_OtherFilesInFolder))
                    {
                        lstOtherFileDetails.Items.Clear();
                    }
                }
                // A missing Files table empties the list.
                if (mdtRelatedFilesInFolder != null)
                {
                    if (lstOtherFileDetails.Items.Count == 0)
                    {
                        // First fill: one row per table row, in table order.
                        for (int intcount = 0; intcount < mdtRelatedFilesInFolder.Rows.Count; intcount++)
                        {
                            AddOtherFilesInFolder(intcount);
                        }
                    }
                    else
                    {
                        UC_OtherFilesInFolder lUserControlOtherFiles = null;
                        for (int intcount = 0; intcount < mdtRelatedFilesInFolder.Rows.Count; intcount++)
                        {
                            // Merge: each list row keeps its file ID in lblSiteName.DataContext,
                            // and a table row with no matching list row is appended.
                            string lstrSiteID = mdtRelatedFilesInFolder.Rows[intcount]["id"].ToString();
                            string lstrUIID = string.Empty;
                            bool lbloldFile = false;
                            for (int lintLVCount = 0; lintLVCount < lstOtherFileDetails.Items.Count; lintLVCount++)
                            {
                                lUserControlOtherFiles = (UC_OtherFilesInFolder)(lstOtherFileDetails.Items[lintLVCount]);
                                lstrUIID = lUserControlOtherFiles.lblSiteName.DataContext.ToString().ToUpper();
                                if (lstrSiteID == lstrUIID)
                                {
                                    lbloldFile = true;
                                    break;
                                }
                            }
                            if (!lbloldFile)
                            {
                                AddOtherFilesInFolder(intcount);
                            }
                        }
                        // Removal pass: the index advances only on a match; a removed row lets the
                        // next one shift into the same index, as in the coauthor merge.
                        for (int lintCount = 0; lintCount < lstOtherFileDetails.Items.Count; )
                        {
                            string lstrUIID = string.Empty;
                            lUserControlOtherFiles = (UC_OtherFilesInFolder)(lstOtherFileDetails.Items[lintCount]);
                            lstrUIID = lUserControlOtherFiles.lblSiteName.DataContext.ToString().ToUpper();
                            bool lblOldFileExists = false;
                            for (int lintDTCount = 0; lintDTCount < mdtRelatedFilesInFolder.Rows.Count; lintDTCount++)
                            {
                                string lstrSiteID = mdtRelatedFilesInFolder.Rows[lintDTCount]["id"].ToString();
                                if (lstrUIID == lstrSiteID)
                                {
                                    lintCount++;
                                    lblOldFileExists = true;
                                    break;
                                }
                            }
                            if (!lblOldFileExists)
                            {
                                RemoveOtherFileFolder(lintCount);
                            }
                        }
                    }
                }
                else
                {
                    RemoveOldOtherFilesFromList();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  ExpOtherFilesInFolder_Expanded " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            finally
            {
                dsRelatedFiles = null;
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                mdblWidth = lstOtherFileDetails.ActualWidth - 40;
                Helper.WriteToLogFile("UC_Expander.cs -  FillOtherFilesInfolder end", LoggingLevel.Debug);
            }
        }

        /// <summary>
        /// updated on 30/3/2012
        /// Remove old other files form list view
        /// </summary>
        public void RemoveOldOtherFilesFromList()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  RemoveOldOtherFilesFromList start", LoggingLevel.Debug);
            try
            {
                if (lstOtherFileDetails.Items.Count > 0)
                {
                    // RemoveAt(0) shifts the remaining items down, so the index stays at zero
                    // until the list is empty.
                    for (int intcount = 0; intcount < lstOtherFileDetails.Items.Count; )
                    {
                        lstOtherFileDetails.Items.RemoveAt(intcount);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Comments -  RemoveOldCommentsFromList " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  RemoveOldOtherFilesFromList end", LoggingLevel.Debug);
        }

        /// <summary>
        /// created on 30/3/2012
        /// Remove other file
        /// </summary>
        /// <param name="pintIndex">int</param>
        private void RemoveOtherFileFolder(int pintIndex)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  RemoveOtherFileFolder start", LoggingLevel.Debug);
            // The index must be valid; it comes from the removal loop in FillOtherFilesInfolder.
            lstOtherFileDetails.Items.RemoveAt(pintIndex);
            Helper.WriteToLogFile("UC_Expander.cs -  RemoveOtherFileFolder end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Bind other files to list view
        /// </summary>
        /// <param name="pintIndex">int</param>
        private void AddOtherFilesInFolder(int pintIndex)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  AddOtherFilesInFolder start", LoggingLevel.Debug);
            UC_OtherFilesInFolder lUserControlOtherFiles = null;
            string lstrDefaultImagePath = string.Empty;
            lUserControlOtherFiles = new UC_OtherFilesInFolder();
            lUserControlOtherFiles.OfficeDocumentFild = OfficeDoc;
            lUserControlOtherFiles.Margin = new Thickness(0, 0, 0, 5);
            // The first text shown is cut to mintTextSize characters. The full name sits in the
            // ToolTip for the resize timer, and the file ID in DataContext is used as the merge
            // key.
            lUserControlOtherFiles.lblSiteName.Text = GetContentToDisplay(Convert.ToString(mdtRelatedFilesInFolder.Rows[pintIndex]["FileName"]),mintTextSize);
            lUserControlOtherFiles.lblSiteName.ToolTip = Convert.ToString(mdtRelatedFilesInFolder.Rows[pintIndex]["FileName"]);
            lUserControlOtherFiles.lblSiteName.DataContext = Convert.ToString(mdtRelatedFilesInFolder.Rows[pintIndex]["ID"]);
            string lstrExtenstionTarget = mdtRelatedFilesInFolder.Rows[pintIndex]["FileName"].ToString().ToUpper();
            string lstrExtension = string.Empty;
            // The extension is the text after the last dot, so "plan.v2.xlsx" gives "XLSX". A name
            // with no dot gives the whole name, which usually falls through to the default icon.
            lstrExtension = lstrExtenstionTarget.Substring((lstrExtenstionTarget.LastIndexOf('.') + 1));
            // The extension groups are tested in order and the first match sets the icon; any
            // extension not listed gets the default icon.
            if (lstrExtension.ToUpper().Trim() == "DOC" || lstrExtension.ToUpper().Trim() == "DOCX"
                || lstrExtension.ToUpper().Trim() == "DOCM" || lstrExtension.ToUpper().Trim() == "DOTX"
                || lstrExtension.ToUpper().Trim() == "DOTM" || lstrExtension.ToUpper().Trim() == "DOT"
                || lstrExtension.ToUpper().Trim() == "RTF" || lstrExtension.ToUpper().Trim() == "ODT")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/document.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "PPT" || lstrExtension.ToUpper().Trim() == "PPTX"
                  || lstrExtension.ToUpper().Trim() == "PPTM" || lstrExtension.ToUpper().Trim() == "PPSX"
                  || lstrExtension.ToUpper().Trim() == "PPS" || lstrExtension.ToUpper().Trim() == "PPSM"
                  || lstrExtension.ToUpper().Trim() == "POTX" || lstrExtension.ToUpper().Trim() == "POT"
                  || lstrExtension.ToUpper().Trim() == "POTM" || lstrExtension.ToUpper().Trim() == "ODP"
                  || lstrExtension.ToUpper().Trim() == "PPAM" || lstrExtension.ToUpper().Trim() == "PPA")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/ppt.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "XLS" || lstrExtension.ToUpper().Trim() == "XLSX"
                 || lstrExtension.ToUpper().Trim() == "XL" || lstrExtension.ToUpper().Trim() == "XLSM"
                 || lstrExtension.ToUpper().Trim() == "XLSB" || lstrExtension.ToUpper().Trim() == "XLAM"
                 || lstrExtension.ToUpper().Trim() == "XLTX" || lstrExtension.ToUpper().Trim() == "XLTM"
                 || lstrExtension.ToUpper().Trim() == "XLA" || lstrExtension.ToUpper().Trim() == "XLT"
                 || lstrExtension.ToUpper().Trim() == "XLM" || lstrExtension.ToUpper().Trim() == "XLW"
                 || lstrExtension.ToUpper().Trim() == "XLL" || lstrExtension.ToUpper().Trim() == "XLB"
                 || lstrExtension.ToUpper().Trim() == "XLK" || lstrExtension.ToUpper().Trim() == "ODS")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/exlSheet.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "BMP")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/bmp.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "GIF")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/gif.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "JPG" || lstrExtension.ToUpper().Trim() == "JPEG")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/jpeg.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "PDF")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/pdf.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "PNG")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/png.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "RAR" || lstrExtension.ToUpper().Trim() == "ZIP")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/rar.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "TXT")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/TXT16.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "FLV")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/flv.png";
            }
            else if (lstrExtension.ToUpper().Trim() == "WMV" || lstrExtension.ToUpper().Trim() == "MP3"
                || lstrExtension.ToUpper().Trim() == "MP4" || lstrExtension.ToUpper().Trim() == "AVI" || lstrExtension.ToUpper().Trim() == "MPEG")
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/mpeg.png";
            }
            else
            {
                lstrDefaultImagePath = "/OfficeConnectUI;component/Resources/default.png";
            }
            // Every icon is shown at 16 by 16 pixels, scaled uniformly.
            lUserControlOtherFiles.imgFileType.Width = 16;
            lUserControlOtherFiles.imgFileType.Height = 16;
            lUserControlOtherFiles.imgFileType.Source = Helper.GetBitmapImage(lstrDefaultImagePath, UriKind.Relative);
            lUserControlOtherFiles.imgFileType.Stretch = Stretch.Uniform;
            lstOtherFileDetails.Items.Add(lUserControlOtherFiles);
            Helper.WriteToLogFile("UC_Expander.cs -  AddOtherFilesInFolder end", LoggingLevel.Debug);
        }
        #endregion

        #region AddUser
        /// <summary>
        /// Add User from suggestion list
        /// </summary>
        /// <param name="pstrUserName"></param>
        /// <param name="pstrUserId"></param>
        private void AddUserInCoautherList(string pstrUserName, string pstrUserId)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  AddUserInCoautherList start", LoggingLevel.Debug);
            try
            {
                // Adds a row only in "Done" mode and only when the box holds real text. Callers
                // put the chosen name in the box before calling, so an empty box or the
                // placeholder adds nothing.
                if (Convert.ToString(btnAdd.Content) == "Done" && Convert.ToString(txtUserList.Text) != string.Empty && Convert.ToString(txtUserList.Text) != "Enter name or email address")
                {
                    CoauthorNameWithPermissionList lobjCoauthorPermissionList = null;
                    lobjCoauthorPermissionList = new CoauthorNameWithPermissionList();
                    lobjCoauthorPermissionList.lblUserName.Content = pstrUserName;
                    lobjCoauthorPermissionList.lblUserName.ToolTip = pstrUserName;
                    lobjCoauthorPermissionList.lblUserId.Content = pstrUserId;
                    // New invitees start with the permission at index 0 of the combo box.
                    lobjCoauthorPermissionList.cmbAccessPermission.SelectedIndex = 0;
                    lstCoauthorNameList.Items.Add(lobjCoauthorPermissionList);
                    lstCoauthorNameList.MaxHeight = 150;
                    // The check uses the height measured before the new row is laid out. If a
                    // further 28-pixel row still fits under the 150-pixel cap, lstCoauthor shrinks
                    // by 28; if only part fits, it shrinks by 9; at the cap it stays. Example: 84
                    // gives 112 < 150, so it shrinks by 28; 130 gives 158, but 130 < 150, so it
                    // shrinks by 9.
                    if (lstCoauthorNameList.ActualHeight + 28 < lstCoauthorNameList.MaxHeight)
                    {
                        lstCoauthor.Height = lstCoauthor.ActualHeight - 28;
                    }
                    else if (lstCoauthorNameList.ActualHeight < lstCoauthorNameList.MaxHeight)
                    {
                        lstCoauthor.Height = lstCoauthor.Height - 9;
                    }

                    lstCoauthorNameList.Visibility = Visibility.Visible;
                    lobjCoauthorPermissionList.imgDeleteCoAuthor.DataContext = txtUserList.Text;
                    // Each row's delete image is wired to the shared removal handler, which
                    // removes the selected row.
                    lobjCoauthorPermissionList.imgDeleteCoAuthor.MouseLeftButtonUp += new MouseButtonEventHandler(imgDeleteCoAuthor_MouseLeftButtonUp);
                    txtUserList.Text = "Enter name or email address";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  AddUserInCoautherList " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            finally
            {
                // Restarting the timer fits the new invitee's name on the next tick.
                mobjResizeTimer.Start();
                Helper.WriteToLogFile("UC_Expander.cs -  AddUserInCoautherList end", LoggingLevel.Debug);
            }
        }

        /// <summary>
        /// Event handles whenever user selects a user in suggestion list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbSuggestion_KeyDown(object sender, KeyEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  lbSuggestion_KeyDown start", LoggingLevel.Debug);
            try
            {
                // Enter picks the highlighted suggestion. Its DataContext holds the numeric ID set
                // by ShowUserListPopUp, and with nothing selected the cast item is null and the
                // error is logged.
                if (e.Key == Key.Return)
                {
                    ListBox lstbox_Suggestion = (ListBox)sender;
                    ListBoxItem selectedItem = (ListBoxItem)lstbox_Suggestion.SelectedItem;
                    mstrUserName = Convert.ToString(selectedItem.Content);
                    mstrUserID = Convert.ToString(selectedItem.DataContext);
                    txtUserList.Text = mstrUserName;
                    txtUserList.DataContext = mstrUserName;
                    UserListPopup.IsOpen = false;
                    lbSuggestion.Visibility = Visibility.Collapsed;
                    // A name and ID pair already pending is not added again.
                    if (!CheckCoAuthorInList(mstrUserName, mstrUserID))
                    {
                        AddUserInCoautherList(mstrUserName, mstrUserID);
                    }
                    lbSuggestion.Items.Clear();
                    txtUserList.Text = "Enter name or email address";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  AddUserInCoautherList " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  lbSuggestion_KeyDown end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Check whether the user exists in coauthorList or not.
        /// </summary>
        /// <param name="pstrUserName"></param>
        /// <param name="pstrUserId"></param>
        /// <returns></returns>
        private bool CheckCoAuthorInList(string pstrUserName, string pstrUserId)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  CheckCoAuthorInList start", LoggingLevel.Debug);
            bool lblUserExists = false;
            CoauthorNameWithPermissionList lCoauthor = null;
            try
            {
                if (lstCoauthorNameList.Items.Count > 0)
                {
                    foreach (object lobjCoAuthor in lstCoauthorNameList.Items)
                    {
                        lCoauthor = new CoauthorNameWithPermissionList();
                        lCoauthor = lobjCoAuthor as CoauthorNameWithPermissionList;
                        // A duplicate needs both name and ID to match, ignoring case. So the same
                        // person picked from suggestions, with a numeric ID, and typed freely,
                        // with an empty ID, count as different invitees.
                        if (Convert.ToString(lCoauthor.lblUserName.Content).ToLower() == pstrUserName.ToLower() && Convert.ToString(lCoauthor.lblUserId.Content).ToLower() == pstrUserId.ToLower())
                        {
                            lblUserExists = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  CheckCoAuthorInList " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  CheckCoAuthorInList end", LoggingLevel.Debug);
            return lblUserExists;
        }

        /// <summary>
        /// Event generates whenever user selects a user in suggestion list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbSuggestion_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  lbSuggestion_MouseLeftButtonUp start", LoggingLevel.Debug);
            try
            {
                // Mouse picks follow the same path as Enter: read the name and ID, skip
                // duplicates, add the row, then close and clear the suggestions.
                ListBox lstbox_Suggestion = (ListBox)sender;
                ListBoxItem selectedItem = (ListBoxItem)lstbox_Suggestion.SelectedItem;
                mstrUserName = Convert.ToString(selectedItem.Content);
                mstrUserID = Convert.ToString(selectedItem.DataContext);
                txtUserList.Text = mstrUserName;
                txtUserList.DataContext = mstrUserID;
                UserListPopup.IsOpen = false;
                if (!CheckCoAuthorInList(mstrUserName,mstrUserID))
                {
                    AddUserInCoautherList(mstrUserName,mstrUserID);
                }
                lbSuggestion.Items.Clear();
                lbSuggestion.Visibility = Visibility.Collapsed;
                UserListPopup.Visibility = Visibility.Collapsed;
                txtUserList.Text = "Enter name or email address";
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  lbSuggestion_MouseLeftButtonUp " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  lbSuggestion_MouseLeftButtonUp end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Event is generated whenever text is changed in txtbox and used to fetch user list from server
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtUserList_TextChanged(object sender, TextChangedEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  txtUserList_TextChanged start", LoggingLevel.Debug);
            try
            {
                string lstrTypedString;
                lstrTypedString = txtUserList.Text;
                // Searches start at two characters. Each further keystroke starts another
                // background search, and the responses can finish in any order. Resetting the box
                // to the placeholder also counts as a change and starts a search.
                if (lstrTypedString.Length >= 2)
                {
                    if (lstrTypedString != string.Empty)
                    {
                        FetchUserListDelegate lobjUserListDelegate = new FetchUserListDelegate(FetchUserList);
                        lobjUserListDelegate.BeginInvoke(lstrTypedString, null, null);
                    }
                    else
                    {
                        SetPopUpAndListBox();
                    }
                }
                else
                {
                    SetPopUpAndListBox();
                }
            }
            catch (Exception lexp)
            {
                Helper.WriteToLogFile("UCCoAutoCompleteTextBox.cs -  txtUserList_TextChanged " + lexp.Message + "::" + lexp.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  txtUserList_TextChanged end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Method used to fetch UserList from server for suggestion list
        /// </summary>
        /// <param name="pstrTypedString">string </param>
        private delegate void FetchUserListDelegate(string pstrTypedString);
        private void FetchUserList(string pstrTypedString)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  FetchUserList start", LoggingLevel.Debug);
            Connector lobjConnector = null;
            DataSet ldsSearchUsersList = new DataSet();
            try
            {
                // Runs on a thread-pool thread. It stores the "Users" table in ldtUser and queues
                // ShowUserListPopUp onto the UI thread.
                if (pstrTypedString != string.Empty)
                {
                    lobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                    ldsSearchUsersList = lobjConnector.SearchUsers(pstrTypedString, OfficeDoc.mobjProperties.objSite.Cookies);
                    
                    ldtUser = ldsSearchUsersList.Tables["Users"];
                    UserListUIDelegate lobjUserListUIDelegate = new UserListUIDelegate(ShowUserListPopUp);
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, lobjUserListUIDelegate);
                }
            }
            catch (Exception lexp)
            {
                Helper.WriteToLogFile("UCCoAutoCompleteTextBox.cs -  FetchUserList " + lexp.Message + "::" + lexp.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  FetchUserList end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Shows user list in auto complete popup
        /// </summary>
        private void ShowUserListPopUp()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  ShowUserListPopUp start", LoggingLevel.Debug);
            try
            {
                if (ldtUser != null)
                {
                    // Old suggestions are cleared before the placeholder check, so a late response
                    // that arrives after the box was reset leaves the list empty.
                    lbSuggestion.Items.Clear();
                    ListBoxItem lstbxItem = null;
                    if (txtUserList.Text != string.Empty && txtUserList.Text != "Enter name or email address")
                    {
                        for (int intCount = 0; intCount < ldtUser.Rows.Count; intCount++)
                        {
                            lstbxItem = new ListBoxItem();
                            lstbxItem.Content = ldtUser.Rows[intCount]["name"];
                            // The ID is stored as an int. A non-numeric ID throws and is logged,
                            // leaving only the suggestions added before it.
                            lstbxItem.DataContext = Convert.ToInt32(ldtUser.Rows[intCount]["id"]);
                            lstbxItem.Style = ((Style)this.FindResource("ListBoxItemStyleAllItemsAutoFilltextBox"));
                            lbSuggestion.Items.Add(lstbxItem);
                            // The popup is opened inside the loop, so a search with no rows leaves
                            // it in whatever state it was in.
                            UserListPopup.Visibility = Visibility.Visible;
                            UserListPopup.IsOpen = true;
                            lbSuggestion.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    SetPopUpAndListBox();
                }
            }
            catch (Exception lexp)
            {
                Helper.WriteToLogFile("UCCoAutoCompleteTextBox.cs -  ShowUserListPopUp " + lexp.Message + "::" + lexp.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  ShowUserListPopUp end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Set and release UserListPopuo
        /// </summary>
        public void SetPopUpAndListBox()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  SetPopUpAndListBox start", LoggingLevel.Debug);
            // Closes and hides the popup and empties the suggestions; it is used whenever the
            // typed text is too short or no results are available.
            lbSuggestion.Items.Clear();
            UserListPopup.IsOpen = false;
            UserListPopup.Visibility = Visibility.Collapsed;
            lbSuggestion.Visibility = Visibility.Collapsed;
            lbSuggestion.ItemsSource = null;
            Helper.WriteToLogFile("UC_Expander.cs -  SetPopUpAndListBox end", LoggingLevel.Debug);
        }

        /// <summary>
        /// Event generates whenever key is pressed in text box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtUserList_KeyDown(object sender, KeyEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  txtUserList_KeyDown start", LoggingLevel.Debug);
            try
            {
                if (e.Key == Key.Return)
                {
                    // Enter adds the typed text as a free-text invitee with an empty ID. The
                    // LostFocus handler is then called directly to restore the placeholder and
                    // move focus to btnAdd.
                    if (!CheckCoAuthorInList(txtUserList.Text,""))
                    {
                        AddUserInCoautherList(txtUserList.Text,"");
                    }
                    UserListPopup.IsOpen = false;
                    lbSuggestion.Items.Clear();
                    lbSuggestion.Visibility = Visibility.Collapsed;
                    UserListPopup.Visibility = Visibility.Collapsed;
                    txtUserList.Text = "Enter name or email address";
                    txtUserList_LostFocus(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  txtUserList_KeyDown " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  txtUserList_KeyDown end", LoggingLevel.Debug);
        }
        #endregion

        private void txtUserList_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the placeholder on focus so typing starts from an empty box.
            if (txtUserList.Text == "Enter name or email address")
            {
                txtUserList.Text = string.Empty;
            }
        }

        private void txtUserList_LostFocus(object sender, RoutedEventArgs e)
        {
            // The placeholder comes back only when no suggestions are showing, so moving focus
            // into the suggestion list keeps the typed text.
            if (lbSuggestion.Items.Count == 0 && lbSuggestion.Visibility == Visibility.Collapsed && !UserListPopup.IsOpen)
            {
                txtUserList.Text = "Enter name or email address";
                btnAdd.Focus();
            }
        }
        private void txtUserList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The Down arrow moves keyboard focus into the suggestion list when it has items.
            if (Keyboard.IsKeyDown(Key.Down) && lbSuggestion.Items.Count > 0)
            {
                UserListPopup.IsOpen = true;
                lbSuggestion.Focus();
            }

        }
        private void txtUserList_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }
        private void ExpDocumentInformation_Collapsed(object sender, RoutedEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  ExpDocumentInformation_Collapsed start", LoggingLevel.Debug);
            // A collapsed section keeps only its fixed 25-pixel header height.
            ExpDocumentInformation.Height = 25;
            Helper.WriteToLogFile("UC_Expander.cs -  ExpDocumentInformation_Collapsed end", LoggingLevel.Debug);
        }

        private void ExpCoAuthor_Collapsed(object sender, RoutedEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  ExpCoAuthor_Collapsed start", LoggingLevel.Debug);
            // NaN sets WPF's automatic sizing, dropping the fixed heights that
            // SetSocialDashBoardHeight set.
            ExpCoAuthor.Height = double.NaN;
            lstCoauthor.Height = double.NaN;
            Helper.WriteToLogFile("UC_Expander.cs -  ExpCoAuthor_Collapsed end", LoggingLevel.Debug);
        }

        private void ExpOtherFilesInFolder_Collapsed(object sender, RoutedEventArgs e)
        {
        }
        
        private void lstOtherFileDetails_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Start the job which is created for resizing the control if control actual width changes when other control's isEpanded is true. 
        /// </summary>
        public void StartResizeTimerJob()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  StartResizeTimerJob start", LoggingLevel.Debug);
            // Each call creates a new timer and replaces the field; the interval is half a second,
            // and the timer starts at once.
            mobjResizeTimer = new System.Windows.Threading.DispatcherTimer();
            mobjResizeTimer.Tick += new EventHandler(mobjResizeTimer_Tick);
            mobjResizeTimer.Interval = TimeSpan.FromSeconds(0.5);
            mobjResizeTimer.Start();
            Helper.WriteToLogFile("UC_Expander.cs -  StartResizeTimerJob end", LoggingLevel.Debug);
        }
        /// <summary>
        /// Event is generated on WindowResize timer timetick event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mobjResizeTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  mobjResizeTimer_Tick start", LoggingLevel.Debug);
            try
            {
                // Only expanded sections with a laid-out width are refitted, each from its
                // controls' ToolTips.
                if (ExpOtherFilesInFolder.IsExpanded && lstOtherFileDetails != null && lstOtherFileDetails.ActualWidth > 0)
                {
                    UC_OtherFilesInFolder lobjUCOtherFilesInFolder = null;
                    foreach (object lctrl in lstOtherFileDetails.Items)
                    {
                        lobjUCOtherFilesInFolder = lctrl as UC_OtherFilesInFolder;
                        if (lobjUCOtherFilesInFolder != null)
                        {
                            lobjUCOtherFilesInFolder.lblSiteName.Text = GetTextFittingLength(lobjUCOtherFilesInFolder.lblSiteName);
                        }
                    }
                }
                if (ExpCoAuthor.IsExpanded && lstCoauthor != null && lstCoauthor.ActualWidth > 0)
                {
                    UC_CoAuthors lobjUCCoAuthors = null;
                    foreach (object lctrl in lstCoauthor.Items)
                    {
                        lobjUCCoAuthors = lctrl as UC_CoAuthors;
                        if (lobjUCCoAuthors != null)
                        {
                            lobjUCCoAuthors.lblName.Content = GetTextFittingLength(lobjUCCoAuthors.lblName);
                        }
                    }
                }
                if (ExpCoAuthor.IsExpanded && lstCoauthorNameList != null && lstCoauthorNameList.ActualWidth > 0)
                {
                    CoauthorNameWithPermissionList lobjinvitedCoAuthors = null;
                    foreach (object lctrl in lstCoauthorNameList.Items)
                    {
                        lobjinvitedCoAuthors = lctrl as CoauthorNameWithPermissionList;
                        if (lobjinvitedCoAuthors != null)
                        {
                            lobjinvitedCoAuthors.lblUserName.Content = GetTextFittingLength(lobjinvitedCoAuthors.lblUserName);
                        }
                    }
                }
                if (ExpDocumentInformation.IsExpanded && this.UC_DocumentInformation != null && this.UC_DocumentInformation.ActualWidth > 0)
                {
                    this.UC_DocumentInformation.txtTitle.Text = GetTextFittingLength(this.UC_DocumentInformation.txtTitle);
                    this.UC_DocumentInformation.txtFileName.Text = GetTextFittingLength(this.UC_DocumentInformation.txtFileName);
                    this.UC_DocumentInformation.txtPath.Text = GetTextFittingLength(this.UC_DocumentInformation.txtPath);
                    this.UC_DocumentInformation.txtLink.Text = GetTextFittingLength(this.UC_DocumentInformation.txtLink);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  lstOtherFileDetails_SizeChanged " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            finally
            {
                // Stopping makes each Start call produce a single refit pass.
                mobjResizeTimer.Stop();
                Helper.WriteToLogFile("UC_Expander.cs -  mobjResizeTimer_Tick end", LoggingLevel.Debug);
            }
        }

        /// <summary>
        /// Event is generated when size of lstOtherFileDetails is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstOtherFileDetails_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
            }
            finally
            {
                if (lstOtherFileDetails.ActualWidth > 0)
                {
                    mobjResizeTimer.Start();
                }
            }
        }
        /// <summary>
        /// Gives the string which fits in given width.
        /// </summary>
        /// <param name="chrarrTargetTaxt">char [], string to be compared.</param>
        /// <param name="fontFamily">FontFamily of the control.</param>
        /// <param name="fontStyle">FontStyle of the control.</param>
        /// <param name="fontWeight">FontWeight of the control.</param>
        /// <param name="fontStretch">FontStretch of the control.</param>
        /// <param name="fontSize">FontSize of the control.</param>
        /// <param name="actualWidth">Actual Width of the control.</param>
        /// <returns></returns>
        private string GetTextFittingLength(char[] chrarrTargetTaxt, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize, double actualWidth)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  GetTextFittingLength start", LoggingLevel.Debug);
            string lstrShortFullName = string.Empty;
            try
            {
                // Grows a prefix one character at a time and measures prefix plus "..." in the
                // control's font. At the first prefix that is too wide, it drops three characters
                // and adds "...". Example: if "abcdefgh..." fits and "abcdefghi..." does not, the
                // result is "abcdef...". Each character costs one text measurement.
                Typeface objTypeface = new Typeface(fontFamily, fontStyle, fontWeight, fontStretch);
                FormattedText objFormatedText = null;
                for (int i = 0; i < chrarrTargetTaxt.Length; i++)
                {
                    lstrShortFullName = lstrShortFullName + chrarrTargetTaxt[i];
                    objFormatedText = new FormattedText(lstrShortFullName + "...", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, objTypeface, fontSize, System.Windows.Media.Brushes.Black);
                    if (objFormatedText.Width > actualWidth)
                    {
                        return lstrShortFullName.Substring(0, lstrShortFullName.Length - 3) + "...";
                    }
                }
                // If the whole text fits, it is returned unchanged, unless its width with "..."
                // rounds to the same whole number as the available width, in which case it is also
                // shortened.
                objFormatedText = new FormattedText(lstrShortFullName + "...", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, objTypeface, fontSize, System.Windows.Media.Brushes.Black);
                if (Convert.ToInt32(objFormatedText.Width) == Convert.ToInt32(actualWidth))
                {
                    return lstrShortFullName.Substring(0, lstrShortFullName.Length - 3) + "...";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.cs -  lstCoauthorNameList_SizeChanged " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            finally
            {
                Helper.WriteToLogFile("UC_Expander.cs -  lstCoauthorNameList_SizeChanged end", LoggingLevel.Debug);
            }
            return lstrShortFullName;
        }
        /// <summary>
        /// Gives string which fits in given control.
        /// </summary>
        /// <param name="pctrlTargetControl">TextBox Control.</param>
        /// <returns></returns>
        private string GetTextFittingLength(TextBox pctrlTargetControl)
        {
            // The full text is read from the ToolTip, so every control passed in must carry its
            // full text there.
            return GetTextFittingLength(pctrlTargetControl.ToolTip.ToString().ToCharArray(), pctrlTargetControl.FontFamily, pctrlTargetControl.FontStyle, pctrlTargetControl.FontWeight, pctrlTargetControl.FontStretch, pctrlTargetControl.FontSize, pctrlTargetControl.ActualWidth);
        }
        /// <summary>
        /// Gives string which fits in given control.
        /// </summary>
        /// <param name="pctrlTargetControl">TextBlock Control.</param>
        /// <returns></returns>
        private string GetTextFittingLength(TextBlock pctrlTargetControl)
        {
            return GetTextFittingLength(pctrlTargetControl.ToolTip.ToString().ToCharArray(), pctrlTargetControl.FontFamily, pctrlTargetControl.FontStyle, pctrlTargetControl.FontWeight, pctrlTargetControl.FontStretch, pctrlTargetControl.FontSize, pctrlTargetControl.ActualWidth);
        }
        /// <summary>
        /// Gives string which fits in given control.
        /// </summary>
        /// <param name="pctrlTargetControl">Label Control.</param>
        /// <returns></returns>
        private string GetTextFittingLength(Label pctrlTargetControl)
        {
            // A Label without a ToolTip gets an empty string, which blanks its content.
            if (pctrlTargetControl.ToolTip == null)
            { return string.Empty; }
            return GetTextFittingLength(pctrlTargetControl.ToolTip.ToString().ToCharArray(), pctrlTargetControl.FontFamily, pctrlTargetControl.FontStyle, pctrlTargetControl.FontWeight, pctrlTargetControl.FontStretch, pctrlTargetControl.FontSize, pctrlTargetControl.ActualWidth);
        }
        /// <summary>
        /// Sets the size of ListView lstCoauthor.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstCoauthor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
            }
            finally
            {
                // The empty try means only the finally runs, so every size change starts the timer
                // for one refit pass.
                mobjResizeTimer.Start();
            }
        }
        /// <summary>
        /// Shows the Invited coauthor name.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstCoauthorNameList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
            }
            finally
            {
                mobjResizeTimer.Start();
            }
        }
        /// <summary>
        /// Event is generated when document information size changes. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UC_DocumentInformation_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
            }
            finally
            {
                // Unlike the other size handlers, this one checks for a null timer, since the
                // timer does not exist until the control has loaded.
                if (mobjResizeTimer != null)
                {
                    mobjResizeTimer.Start();
                }
            }
        }
        /// <summary>
        /// Event is generated when ExpCoAuthor layout is updtaed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExpCoAuthor_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                if (lstCoauthor != null)
                {
                    // With more than six authors and a scrollable list, every row gets a 20-pixel
                    // right margin to clear the scrollbar. With six or fewer the margin is zero,
                    // and with more than six but nothing to scroll the margins stay as they were.
                    if (lstCoauthor.Items.Count > 6)
                    {
                        if (VisualTreeHelper.GetChildrenCount(lstCoauthor) > 0)
                        {
                            // The ScrollViewer is looked for as the child of the list's first
                            // visual child; if it is not found, nothing changes.
                            Decorator lobjLBdecorator = VisualTreeHelper.GetChild(lstCoauthor, 0) as Decorator;
                            if (lobjLBdecorator != null)
                            {
                                ScrollViewer lobjLBscrollViewer = lobjLBdecorator.Child as ScrollViewer;
                                if (lobjLBscrollViewer != null)
                                {
                                    if (lobjLBscrollViewer.ScrollableHeight > 0)
                                    {
                                        SetMargin(20);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        SetMargin(0);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander -  ExpCoAuthor_LayoutUpdated " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
        }
        private void SetMargin(int pintRightMargin)
        {
            UC_CoAuthors lobjUC_CoAuthors = new UC_CoAuthors();
            try
            {
                // Every item is cast to a coauthor row; an item of another type gives null,
                // throws, and stops the loop.
                foreach (object lobjLVControl in lstCoauthor.Items)
                {
                    lobjUC_CoAuthors = new UC_CoAuthors();
                    lobjUC_CoAuthors = lobjLVControl as UC_CoAuthors;
                    lobjUC_CoAuthors.grid_CoAuthors.Margin = new Thickness(0, 0, pintRightMargin, 0);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander -  SetMargin " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
        }
        /// <summary>
        /// Event generates when UserControl size is changed.
        /// So, resizes all controls in UserControl.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  UserControl_SizeChanged start", LoggingLevel.Debug);
            try
            {
                // Sizes are recomputed only after a first measurement and when the outer control's
                // height differs from it. The outer control is found as ExpCoAuthor's parent
                // Grid's parent, and a different layout throws and is logged.
                if (mdblCoAuthorHeight != 0 && Convert.ToDouble(((UserControl)((Grid)ExpCoAuthor.Parent).Parent).ActualHeight) != mdblCoAuthorHeight)
                {
                    double ldblCurrentHeight = Convert.ToDouble(((UserControl)((Grid)ExpCoAuthor.Parent).Parent).ActualHeight);
                    if (ldblCurrentHeight != mdblCoAuthorHeight)
                    {
                        // After the full-height reset, room is taken back for the invite area.
                        // With an outer height of 500, lstCoauthor becomes 410; with an 84-pixel
                        // invitee list visible it then becomes 410 - 84 - 40 = 286.
                        SetSocialDashBoardHeight();
                        if (lstCoauthorNameList.Visibility == Visibility.Visible)
                        {
                            if (lstCoauthor.Height - lstCoauthorNameList.ActualHeight > 0 && lstCoauthor.Height - 40 > 0)
                            {
                                lstCoauthor.Height = lstCoauthor.Height - lstCoauthorNameList.ActualHeight - 40;
                            }
                        }
                        else if (txtUserList.Visibility == Visibility.Visible)
                        {
                            if (lstCoauthor.Height - 40 > 0)
                            {
                                lstCoauthor.Height = lstCoauthor.Height - 40;
                            }
                        }
                    }
                }
                if (ExpDocumentInformation.IsExpanded)
                {
                    SetDocumentInformationExpanderHeight();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander -  UserControl_SizeChanged " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  UserControl_SizeChanged end", LoggingLevel.Debug);
        }
        /// <summary>
        /// Sets the size and height of Coauthor control.
        /// </summary>
        public void SetSocialDashBoardHeight()
        {
            Helper.WriteToLogFile("UC_Expander.cs -  SetSocialDashBoardHeight start", LoggingLevel.Debug);
            try
            {
                // Only an expanded coauthor section is measured, and the measured height is kept
                // for UserControl_SizeChanged.
                if (CoauthorExpander.IsExpanded)
                {
                    mdblCoAuthorHeight = Convert.ToDouble(((UserControl)((Grid)ExpCoAuthor.Parent).Parent).ActualHeight);
                    if (mdblCoAuthorHeight > 0)
                    {
                        // Example: an outer height of 500 gives the expander 462 and the list 410.
                        // At 60, the expander gets 22 and the list keeps its height, because each
                        // step has its own threshold.
                        if (mdblCoAuthorHeight - 40 > 0)
                        {
                            ExpCoAuthor.Height = mdblCoAuthorHeight - 38;
                        }
                        if (mdblCoAuthorHeight - 90 > 0)
                        {
                            lstCoauthor.Height = mdblCoAuthorHeight - 90;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander -  SetSocialDashBoardHeight " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs -  SetSocialDashBoardHeight end", LoggingLevel.Debug);
        }
        /// <summary>
        /// Sets height and size of DocumentInformationExpander.
        /// </summary>
        public void SetDocumentInformationExpanderHeight()
        {
            Helper.WriteToLogFile("UC_Expander.cs-  SetDocumentInformationExpanderHeight start", LoggingLevel.Debug);
            try
            {
                // Same scheme for the details section. An outer height of 500 gives the expander
                // 462 and the details 439; at 80 the expander gets 42 and the details keep their
                // height.
                if (DocumentInformationExpander.IsExpanded)
                {
                    mdblDocumentInfoHeight = Convert.ToDouble(((UserControl)((Grid)ExpDocumentInformation.Parent).Parent).ActualHeight);
                    if (mdblDocumentInfoHeight > 0)
                    {
                        if (mdblDocumentInfoHeight - 40 > 0)
                        {
                            ExpDocumentInformation.Height = mdblDocumentInfoHeight - 38;
                        }
                        if (mdblDocumentInfoHeight - 90 > 0)
                        {
                            this.UC_DocumentInformation.Height = mdblDocumentInfoHeight - 61;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander -  SetDocumentInformationExpanderHeight " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, true);
            }
            Helper.WriteToLogFile("UC_Expander.cs-  SetDocumentInformationExpanderHeight end", LoggingLevel.Debug);
        }
        /// <summary>
        /// Refreshes the coauthor list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgRefresh_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Helper.WriteToLogFile("UC_Expander.cs -  imgRefresh_MouseLeftButtonDown start", LoggingLevel.Debug);
            // Runs the same background coauthor fetch as expanding the section.
            RefreshCoAuthorList();
            Helper.WriteToLogFile("UC_Expander.cs -  imgRefresh_MouseLeftButtonDown end", LoggingLevel.Debug);
        }
    }
}
