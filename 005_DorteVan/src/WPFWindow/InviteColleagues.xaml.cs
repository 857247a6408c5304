/*
 * Drives a window for inviting people from three contact sources, Outlook, Google and LinkedIn,
 * each shown as a tab over a DataTable built from the owning MainFrame's colleague list control.
 * Contacts are loaded off the UI thread by GetContacts and SetListbox, shown a page at a time
 * through GetNRowsFromDataTable as the list scrolls, and merged with fresh data by the
 * Refresh*Contatcts methods. Picked contacts, whether ticked in a list, chosen in the autocomplete
 * box or typed as addresses, become ComposeTeamControl chips placed before the search box in
 * TeamWrapPanel, while Invitecolllist, the chatweburl column and the row checkboxes are kept in
 * step. On send, GetTeamOrGroupIDs turns the chips into a quoted address list,
 * CallInvitecollService posts it on a background delegate, and IsSuccessInvitation reports once
 * the shared Invitecount is back to zero. Loading, refresh and sending run on worker threads, so
 * most UI changes go through the window's Dispatcher.
 */
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.HelperClasses;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for InviteColleagues.xaml
    /// </summary>
    public partial class InviteColleagues : Window, IDisposable
    {
        /// <summary>
        /// Owning main frame. It supplies the colleague list control and its master tables, the
        /// current site settings, the access tokens, and the invite banner, tray icon and refresh
        /// button used after a successful send.
        /// </summary>
        MainFrame MainFrameControl;

        /// <summary>
        /// Per-tab timers that hide a refresh message. Their tick handlers stop the timer and
        /// collapse the message, so each Start keeps a message up for one interval. Only the
        /// Outlook timer is created and hooked in the constructor; the Google and LinkedIn ones are
        /// only used when they are non-null.
        /// </summary>
        public DispatcherTimer GoogleSuccessFailedTimer;
        public DispatcherTimer LinkedinSuccessFailedTimer;
        public DispatcherTimer OutlookSuccessFailedTimer;
        /// <summary>
        /// Suggestion pool bound to the autocomplete box. A contact leaves it when it becomes a
        /// chip (AddTeamControl) and comes back when the chip is removed, and
        /// chkBoxsameoutlookItem_Checked depends on that to avoid adding the same contact twice.
        /// </summary>
        List<Invitecolleagueslist> Invitecolllist = new List<Invitecolleagueslist>();

        /// <summary>
        /// Full, sorted contact table per tab as built by GetContacts; the list boxes hold only a
        /// page copied from these. Null means the tab has nothing to show yet, which SetListboxTab
        /// and the CustomChatTeamCompleted handler both test.
        /// </summary>
        private DataTable Outlookcontacts;
        public DataTable Googlecontacts;
        public DataTable Linkedincontacts;
        /// <summary>
        /// Filter text appended to the presence filter in GetContacts so each tab keeps only rows
        /// with its own chatType code.
        /// </summary>
        private string Outlookquery = "AND chatType='" + 3 + "'";
        private string Googlequery = "AND chatType='" + 18 + "'";
        private string Linkedinquery = "AND chatType='" + 19 + "'";

        /// <summary>
        /// Tab currently shown, one of "Outlook", "Google" or "Linkedin", or empty until the first
        /// tab handler has run. GetSelectedTabListView and GetSelectedTabMainDataTable return null
        /// while it is empty.
        /// </summary>
        private string SelectedTab = string.Empty;
        /// <summary>
        /// Tab that SetDefaultSelectedTab loads and selects first; the constructor overwrites this
        /// default with its argument.
        /// </summary>
        public string DefaultSelectedTab = "Outlook";

        /// <summary>
        /// Page size for the tab lists: the first bind shows rows 0 to 29 of the full table and
        /// each scroll to the bottom appends up to 30 more.
        /// </summary>
        private int Fetchcount = 30;
        /// <summary>
        /// Counts pages appended by scrolling, starting at 1; Listbox_ScrollChanged stops paging
        /// once it reaches 2000.
        /// </summary>
        public int offsetValue = 1;
        /// <summary>
        /// Set while a scroll page is queued so further ScrollChanged events cannot queue the same
        /// rows a second time; GetNRowsFromDataTable clears it on every path.
        /// </summary>
        private bool isInScrollBarFetchingList = false;

        /// <summary>
        /// Converts hex colour text into the brush that highlights the active tab header.
        /// </summary>
        BrushConverter bc = new BrushConverter();
        /// <summary>
        /// Held true while a refresh of that source runs, so a second refresh request during one is
        /// ignored.
        /// </summary>
        private bool ISGoogleRefreshflag = false;
        private bool ISLinkedinRefreshflag = false;
        private bool ISOutlookRefreshflag = false;

        /// <summary>
        /// Shared resource bundle read for the application title and the action button colour.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// Pack URIs of the small source icons shown next to each suggestion;
        /// SetEmailTypeImageinAutocompleteBox picks one by contact type.
        /// </summary>
        string LinkedinImage = "pack://application:,,,/Resources/UserControl/contact_linkedin.png";
        string OutlookImage = "pack://application:,,,/Resources/UserControl/contact_outlook.png";
        string GoogleImage = "pack://application:,,,/Resources/UserControl/contact_google.png";
        string EmptyImage = "pack://application:,,,/Resources/UserControl/Empty.png";

        /// <summary>
        /// Outcome of the last LinkedIn mailbox posts, "Success" or "#error", one field per
        /// payload.
        /// </summary>
        string LinkedinResponceinvite = string.Empty;
        string LinkedinResponceinvite_Other = string.Empty;
        /// <summary>
        /// Raw invite service response, or a status text: empty, "#error", a message followed by
        /// "#error", or "Success". IsSuccessInvitation decides success or failure from this text
        /// alone.
        /// </summary>
        string lstrInviteUserJSON = string.Empty;
        /// <summary>
        /// Addresses passed to the latest IsSuccessInvitation call; on success they are removed
        /// from the colleague list control's source lists.
        /// </summary>
        string GoogleandOutlookInvitedContacts = string.Empty;

        /// <summary>
        /// Gate read by btnShareMessage_Click and GetTeamOrGroupIDs; while true, addresses outside
        /// the site's domain stay in the address list.
        /// </summary>
        bool IsotherdomainAllowed = true;

        /// <summary>
        /// LinkedIn mailbox XML payloads built by GetTeamOrGroupIDs, one for LinkedIn contacts of
        /// presence SameGroup and one for presence Invite; each is empty when it has no recipients.
        /// </summary>
        string LinkedinIDs = string.Empty;
        string LinkedinIDs_Other = string.Empty;

        /// <summary>
        /// Delegate types whose BeginInvoke runs the target on a thread-pool thread, used to keep
        /// fetching and sending off the UI thread.
        /// </summary>
        private delegate void DoWorkDelegate();
        private delegate void DoWorkOneArgDelegate(string EmailIDs);
        private delegate void UpdateNotificationUIDelegate();

        /// <summary>
        /// Number of invite requests in flight. Each send adds one and each completion path takes
        /// one away; IsSuccessInvitation only reports and closes when the count is zero.
        /// </summary>
        private int Invitecount = 0;

        public InviteColleagues(MainFrame MainFrameControl, string DefaultSelectedTab)
        {
            // Must run first: refreshResourceBundleUI and everything below touch named elements
            // that exist only after the XAML is loaded.
            InitializeComponent();

            refreshResourceBundleUI();

            this.DefaultSelectedTab = DefaultSelectedTab;
            this.MainFrameControl = MainFrameControl;

            OutlookSuccessFailedTimer = new DispatcherTimer();
            // An Outlook refresh message stays visible five seconds before the tick collapses it.
            OutlookSuccessFailedTimer.Interval = TimeSpan.FromMilliseconds(5000);
            OutlookSuccessFailedTimer.Tick += OutlookSuccessFailedTimer_Tick;

            // The subscription lets tabs that were empty at open fill in once the list control
            // finishes its background load; Dispose removes it so the list control stops
            // referencing this window.
            if (MainFrameControl.chatColleaguesListControl != null)
            {
                MainFrameControl.chatColleaguesListControl.CustomChatTeamCompleted += chatColleaguesListControl_CustomChatTeamCompleted;
            }

            SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        /// <summary>
        /// Raised when all custom team contacts / googlecontacts / Linkedin contacts fetched from database to populate in invite colleagues window in background
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void chatColleaguesListControl_CustomChatTeamCompleted(object sender, EventArgs e)
        {
            // Only tabs whose table is still null are reloaded, so a tab that is already bound and
            // paged is not rebuilt. SetListboxTab is called only for the tab on screen, because it
            // switches which list is visible. The event may arrive on any thread; SetListbox
            // marshals its binding to the dispatcher.
            try
            {
                if (Outlookcontacts == null)
                {
                    SetListbox("Outlook");
                    if (SelectedTab == "Outlook")
                    {
                        SetListboxTab("Outlook");
                    }
                }
                if (Googlecontacts == null)
                {
                    SetListbox("Google");
                    if (SelectedTab == "Google")
                    {
                        SetListboxTab("Google");
                    }
                }

                if (Linkedincontacts == null)
                {
                    SetListbox("Linkedin");
                    if (SelectedTab == "Linkedin")
                    {
                        SetListboxTab("Linkedin");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("chatColleaguesListControl_CustomChatTeamCompleted" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Runs when the autocomplete box is loaded. Hooks pasting into its inner TextBox so
        /// OnPaste can flag pasted text, then loads contacts on a separate thread: the default tab
        /// first so it appears sooner, then the other two. A progress bar replaces the invite image
        /// while this runs.
        /// </summary>
        private void TeamSearch_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The inner TextBox is the template part named "Text"; it can only be found once
                // the template is applied, which is why this is done in Loaded.
                TextBox textBox = TeamSearch.Template.FindName("Text", TeamSearch) as TextBox;
                if (textBox != null)
                {
                    DataObject.AddPastingHandler(textBox, OnPaste);
                }

                ThreadStart job = new ThreadStart(delegate ()
                {
                  
                    // Invoke blocks the worker until the UI change is applied, so the progress bar
                    // is up before loading starts.
                    this.Dispatcher.Invoke(new Action(delegate ()
                    {
                        AutocompleteProgressBar.Visibility = System.Windows.Visibility.Visible;
                        imgInvitecoll.Visibility = System.Windows.Visibility.Collapsed;
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    SetDefaultSelectedTab();

                    // The default tab was already loaded by SetDefaultSelectedTab; skipping it
                    // here avoids building and binding its table twice.
                    if (DefaultSelectedTab != "Outlook")
                    {
                        SetListbox("Outlook");
                    }

                    if (DefaultSelectedTab != "Google")
                    {
                        SetListbox("Google");
                    }

                    if (DefaultSelectedTab != "Linkedin")
                    {
                        SetListbox("Linkedin");
                    }

                    // Runs after all three tables are built; SetListbox's bindings were also done
                    // through Invoke, so they are finished by now.
                    this.Dispatcher.Invoke(new Action(delegate ()
                    {
                        AutocompleteProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                        imgInvitecoll.Visibility = System.Windows.Visibility.Visible;
                    }), System.Windows.Threading.DispatcherPriority.Background);
                });

                Thread thread = new Thread(job);
                // The apartment state has to be set before Start; every UI change from this thread
                // still goes through the dispatcher.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TeamSearch_Loaded" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Loads the table of DefaultSelectedTab and then calls that tab's header handler with null
        /// arguments to select it; the handler only queues the switch on the dispatcher. Any other
        /// value loads nothing and selects no tab, leaving SelectedTab empty.
        /// </summary>
        public void SetDefaultSelectedTab()
        {
            try
            {
                if (DefaultSelectedTab == "Outlook")
                {
                    SetListbox("Outlook");
                    txtOutlook_MouseLeftButtonUp(null, null);
                }
                else if (DefaultSelectedTab == "Linkedin")
                {
                    SetListbox("Linkedin");
                    txtLinkedin_MouseLeftButtonUp(null, null);
                }
                else if (DefaultSelectedTab == "Google")
                {
                    SetListbox("Google");
                    txtGoogle_MouseLeftButtonUp(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetDefaultSelectedTab" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Builds one tab's display table from a master contact table. Rows are appended in this
        /// order: every AllInvite row, this tab's SameGroup rows sorted by screen name, every Other
        /// row, then this tab's Invite rows sorted by screen name. AllInvite and Other rows skip
        /// the tab filter and are only taken when the SameGroup or Invite set respectively is
        /// non-empty. Returns null for a null master table, for an empty result, or on an
        /// exception.
        /// </summary>
        public DataTable GetContacts(string Query, DataTable ContactMasterDataTable)
        {
            try
            {
                Helper.WriteToLogFile("GetContacts ---1::" + Query, LoggingLevel.Verbose);

                if (ContactMasterDataTable != null)
                {
                    DataTable Allinvitecontacts = null;
                    DataTable Sameoutlookcontacts = null;
                    DataTable ExternalOutlookverifiedcontacts = null;
                    DataTable ExternalOutlookUnverifiedcontacts = null;

                    // Query starts with AND, so it narrows the presence filter to this tab's
                    // chatType code.
                    DataRow[] SameGroupOutlookcontacts = ContactMasterDataTable.Select("chatPresenceType='" + (int)ContactPresenceType.SameGroup + "'" + Query);
                    Helper.WriteToLogFile("GetContacts ---2::" + SameGroupOutlookcontacts.Length, LoggingLevel.Verbose);

                    if (SameGroupOutlookcontacts.Length > 0)
                    {
                        // CopyToDataTable throws on an empty array, which is why every copy here
                        // sits behind a length check.
                        Sameoutlookcontacts = SameGroupOutlookcontacts.CopyToDataTable();
                        if (Sameoutlookcontacts != null)
                        {
                            // Sorting through DefaultView and then ToTable produces a new table
                            // whose rows are physically in name order; without ToTable the order
                            // would exist only on the view.
                            Sameoutlookcontacts.DefaultView.Sort = "chatScreenname ASC";
                            Sameoutlookcontacts = Sameoutlookcontacts.DefaultView.ToTable();
                        }
                        Helper.WriteToLogFile("GetContacts ---3::" + SameGroupOutlookcontacts.Length, LoggingLevel.Verbose);

                        // AllInvite rows come from the whole master table and are only looked up
                        // when the tab has SameGroup rows, so they end up at the top of the merged
                        // result.
                        DataRow[] rowsInvitecollegues = ContactMasterDataTable.Select("chatPresenceType='" + (int)ContactPresenceType.AllInvite + "'");
                        if (rowsInvitecollegues.Length > 0)
                        {
                            Allinvitecontacts = rowsInvitecollegues.CopyToDataTable();
                        }
                        Helper.WriteToLogFile("GetContacts ---4::" + rowsInvitecollegues.Length, LoggingLevel.Verbose);
                    }

                    // External contacts are only included when the site's isInviteSetting is on;
                    // otherwise the result holds at most the AllInvite and same-group parts.
                    if (MainFrameControl.CurrentSite.isInviteSetting)
                    {
                        Helper.WriteToLogFile("GetContacts ---5::", LoggingLevel.Verbose);

                        DataRow[] ExterVerifiedOutlookcontacts = ContactMasterDataTable.Select("chatPresenceType='" + (int)ContactPresenceType.Invite + "'" + Query);

                        if (ExterVerifiedOutlookcontacts.Length > 0)
                        {
                            Helper.WriteToLogFile("GetContacts ---6::" + ExterVerifiedOutlookcontacts.Length, LoggingLevel.Verbose);
                            ExternalOutlookverifiedcontacts = ExterVerifiedOutlookcontacts.CopyToDataTable();
                            if (ExternalOutlookverifiedcontacts != null)
                            {
                                ExternalOutlookverifiedcontacts.DefaultView.Sort = "chatScreenname ASC";
                                ExternalOutlookverifiedcontacts = ExternalOutlookverifiedcontacts.DefaultView.ToTable();
                            }
                            // Other rows likewise ignore the tab filter and are only taken when
                            // this tab has Invite rows.
                            DataRow[] ExterUnVerifiedAllOutlookcontacts = ContactMasterDataTable.Select("chatPresenceType='" + (int)ContactPresenceType.Other + "'");
                            if (ExterUnVerifiedAllOutlookcontacts.Length > 0)
                            {
                                ExternalOutlookUnverifiedcontacts = ExterUnVerifiedAllOutlookcontacts.CopyToDataTable();
                            }
                            Helper.WriteToLogFile("GetContacts ---6::" + ExterUnVerifiedAllOutlookcontacts.Length, LoggingLevel.Verbose);
                        }
                    }

                    // A local that shadows the Outlookcontacts field; the field is not touched
                    // here, callers assign the return value to their own tab's field.
                    DataTable Outlookcontacts = null;
                    Outlookcontacts = new DataTable();
                    // The first Merge into the empty table also brings in the columns. Each part
                    // is merged in its own try so a failing part is logged and left out while the
                    // others still go in.
                    if (Allinvitecontacts != null)
                    {
                        try { Outlookcontacts.Merge(Allinvitecontacts); }
                        catch (Exception ex) { Helper.WriteToLogFile("InviteColleague Outlookcontacts1.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Error); }
                    }

                    if (Sameoutlookcontacts != null)
                    {
                        try { Outlookcontacts.Merge(Sameoutlookcontacts); }
                        catch (Exception ex) { Helper.WriteToLogFile("InviteColleague Outlookcontacts2.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Error); }
                    }

                    if (ExternalOutlookUnverifiedcontacts != null)
                    {
                        try { Outlookcontacts.Merge(ExternalOutlookUnverifiedcontacts); }
                        catch (Exception ex) { Helper.WriteToLogFile("InviteColleague Outlookcontacts3.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Error); }
                    }

                    if (ExternalOutlookverifiedcontacts != null)
                    {
                        try { Outlookcontacts.Merge(ExternalOutlookverifiedcontacts); }
                        catch (Exception ex) { Helper.WriteToLogFile("InviteColleague Outlookcontacts4.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Error); }
                    }

                    // An empty merge becomes null so callers treat no contacts the same way as a
                    // missing master table.
                    if (Outlookcontacts.Rows.Count <= 0)
                    {
                        Outlookcontacts = null;
                    }

                    return Outlookcontacts;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetOutlookContacts Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                return null;
            }

            return null;
        }

        #region "Listbox"

        /// <summary>
        /// Rebuilds one tab's full table from the colleague list control and binds its first page.
        /// It may be called from a worker thread: GetContacts runs on the caller's thread and only
        /// the binding goes through Dispatcher.Invoke. When GetContacts returns null the tab field
        /// becomes null and the list keeps its previous binding. An unknown tab ID or a missing
        /// list control does nothing.
        /// </summary>
        public void SetListbox(string SelectTabID)
        {
            try
            {
                if (SelectTabID == "Outlook".ToString() && MainFrameControl.chatColleaguesListControl != null)
                {
                    Outlookcontacts = GetContacts(Outlookquery, MainFrameControl.chatColleaguesListControl.chatOutlookColleagueMasterList);
                    if (Outlookcontacts != null)
                    {
                        this.Dispatcher.Invoke(new Action(delegate ()
                        {
                            colleagueoutlokListView.DataContext = null;
                            // The bound page is a new table holding rows 0 to Fetchcount-1 of the
                            // full table, while every row of the full table, not just this page,
                            // goes into the autocomplete pool.
                            colleagueoutlokListView.DataContext = GetNRowsFromDataTable(Outlookcontacts, null, 0, Fetchcount, colleagueoutlokListView);
                            SetAutocompletebox(Outlookcontacts);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
                else if (SelectTabID == "Google".ToString() && MainFrameControl.chatColleaguesListControl != null)
                {
                    // The Google tab reads the list control's GoogleContatctTable rather than an
                    // Outlook master list.
                    Googlecontacts = GetContacts(Googlequery, MainFrameControl.chatColleaguesListControl.GoogleContatctTable);
                    if (Googlecontacts != null)
                    {
                        this.Dispatcher.Invoke(new Action(delegate ()
                        {
                            colleagueGoogleListView.DataContext = null;
                            colleagueGoogleListView.DataContext = GetNRowsFromDataTable(Googlecontacts, null, 0, Fetchcount, colleagueGoogleListView);
                            SetAutocompletebox(Googlecontacts);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
                else if (SelectTabID == "Linkedin".ToString() && MainFrameControl.chatColleaguesListControl != null)
                {
                    Linkedincontacts = GetContacts(Linkedinquery, MainFrameControl.chatColleaguesListControl.LinkedinContatctTable);
                    if (Linkedincontacts != null)
                    {
                        this.Dispatcher.Invoke(new Action(delegate ()
                        {
                            colleagueLinkedinListView.DataContext = null;
                            colleagueLinkedinListView.DataContext = GetNRowsFromDataTable(Linkedincontacts, null, 0, Fetchcount, colleagueLinkedinListView); ;
                            SetAutocompletebox(Linkedincontacts);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetListbox Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Infinite scroll: when a tab list is scrolled to within one unit of its bottom, appends
        /// the next Fetchcount rows from the tab's full table. Paging is skipped while a page is
        /// pending, once GetNRowsFromDataTable has tagged the list as complete, or once offsetValue
        /// reaches 2000.
        /// </summary>
        private void Listbox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                ListBox TabListbox = sender as ListBox;
                
                if (offsetValue != 2000 && isInScrollBarFetchingList == false && TabListbox.Tag == null)
                {
                    ScrollViewer scrollViewer = null;

                    // With no event arguments the Google list's scroll viewer is searched for
                    // instead of using the event source.
                    if (e != null)
                    {
                        scrollViewer = (e.OriginalSource as ScrollViewer);
                    }
                    else
                    {
                        scrollViewer = FindVisualChild<ScrollViewer>(colleagueGoogleListView);
                    }

                    // Nothing is paged while the scroll bar is collapsed, i.e. all rows fit.
                    // Example: ScrollableHeight 500 with VerticalOffset 499 counts as at the
                    // bottom.
                    if (scrollViewer.ComputedVerticalScrollBarVisibility != System.Windows.Visibility.Collapsed &&
                        scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - 1)
                    {
                        // The full table comes from SelectedTab, so the event is expected to come
                        // from the list of the tab on screen.
                        DataTable TabSelectedMainDataTable = GetSelectedTabMainDataTable();
                        
                        if (TabListbox != null && TabSelectedMainDataTable != null && TabListbox.DataContext != null)
                        {
                            int StartRow = 0;
                            int EndRow = 0;

                            DataTable ListboxDataTable = TabListbox.DataContext as DataTable;

                            if (ListboxDataTable != null && ListboxDataTable.Rows != null)
                            {
                                // The next page starts right after the rows already shown.
                                // Example: 30 rows shown gives StartRow 30 and EndRow 60;
                                // GetNRowsFromDataTable trims EndRow to the full table's size.
                                StartRow = ListboxDataTable.Rows.Count;
                                EndRow = ListboxDataTable.Rows.Count + Fetchcount;
                            }
                            // No page is queued when every row is already shown, which also leaves
                            // the busy flag unset.
                            if (StartRow < TabSelectedMainDataTable.Rows.Count)
                            {
                                // The flag and counter change before the page is queued, so scroll
                                // events raised meanwhile are ignored.
                                isInScrollBarFetchingList = true;
                                offsetValue = offsetValue + 1;

                                ThreadStart job = new ThreadStart(delegate ()
                                {
                                    // The worker only posts the append back to the dispatcher, so
                                    // the rows are actually imported on the UI thread at
                                    // Background priority.
                                    this.Dispatcher.BeginInvoke(new Action(delegate ()
                                    {
                                        GetNRowsFromDataTable(TabSelectedMainDataTable, ListboxDataTable, StartRow, EndRow, TabListbox);
                                    }), System.Windows.Threading.DispatcherPriority.Background);
                                });

                                Thread thread = new Thread(job);
                                thread.SetApartmentState(ApartmentState.STA);
                                thread.Start();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Listbox_ScrollChanged Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Copies rows startRow to EndRow-1 of MainDataTable either into a new table with the same
        /// schema (ListboxDataTable null, the first page) or onto the end of the list's existing
        /// table. When EndRow reaches the full row count it is clamped and the list's Tag is set,
        /// ending paging for it. Example with 75 rows: 0–30, then 30–60, then 60–90 clamped to 75
        /// and the list marked complete. Always clears isInScrollBarFetchingList; returns null on
        /// an exception.
        /// </summary>
        public DataTable GetNRowsFromDataTable(DataTable MainDataTable, DataTable ListboxDataTable, int startRow, int EndRow, ListBox TabListbox)
        {
            try
            {
                if (EndRow >= MainDataTable.Rows.Count)
                {
                    EndRow = MainDataTable.Rows.Count;
                    // Any non-null Tag makes Listbox_ScrollChanged skip this list from now on; the
                    // text itself is not read.
                    TabListbox.Tag = "Succses";
                }

                if (ListboxDataTable == null)
                {
                    // Clone copies the columns and constraints but no rows, giving an empty page
                    // with the same schema.
                    DataTable returnDataTable = MainDataTable.Clone();
                    if (returnDataTable != null)
                    {
                        for (int i = startRow; i < EndRow; i++)
                        {
                            returnDataTable.ImportRow(MainDataTable.Rows[i]);
                        }
                    }
                    isInScrollBarFetchingList = false;

                    return returnDataTable;
                }
                else
                {
                    for (int i = startRow; i < EndRow; i++)
                    {
                        // Rows imported into the already bound table show up through its default
                        // view without rebinding the list.
                        ListboxDataTable.ImportRow(MainDataTable.Rows[i]);
                    }
                    isInScrollBarFetchingList = false;
                    return ListboxDataTable;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetNRowsFromDataTable Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            isInScrollBarFetchingList = false;
            return null;
        }

        #endregion "Listbox"

        #region "Team Tab"
        
        /// <summary>
        /// Runs RefreshContatcs on a thread-pool thread so fetching contacts does not block the
        /// window.
        /// </summary>
        private void Refreshimg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DoWorkDelegate RefreshContatcs = new DoWorkDelegate(this.RefreshContatcs);
            RefreshContatcs.BeginInvoke(null, null);         
        }

        /// <summary>
        /// Refreshes the tab on screen. Google and LinkedIn need a non-empty access token, a loaded
        /// colleague master list and no refresh of that source already running; the guard flag is
        /// held while the list control fetches and the new rows are merged. Outlook goes through
        /// fetchOutlookContact, which keeps its own guard.
        /// </summary>
        public void RefreshContatcs()
        {
            try
            {
                if (SelectedTab == "Google".ToString())
                {
                    if (MainFrameControl.Google_AccessToken != null && MainFrameControl.Google_AccessToken != string.Empty && MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null && ISGoogleRefreshflag == false)
                    {
                        ISGoogleRefreshflag = true;

                        // The message appears first; RefreshGoogleContatcts later collapses it
                        // after a merge or, when the merge finds nothing and a timer is set,
                        // replaces it with a timed failure text.
                        VisibleRefreshAlert(gridGoogleRefreshMessage, txtMessageinvite_Google, "Refreshing Google Contacts..");
                        MainFrameControl.chatColleaguesListControl.autoFetchContact_Google = true;
                        // The list control is told to auto-fetch and fetch with the current token,
                        // and the Google table it holds afterwards is what gets merged next.
                        MainFrameControl.chatColleaguesListControl.GetGoogleContacts(MainFrameControl.Google_AccessToken, true);
                        RefreshGoogleContatcts();

                        ISGoogleRefreshflag = false;
                    }
                }
                else if (SelectedTab == "Linkedin".ToString())
                {
                    if (MainFrameControl.Linkedin_AccessToken != null && MainFrameControl.Linkedin_AccessToken != string.Empty && MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null && ISLinkedinRefreshflag == false)
                    {
                        ISLinkedinRefreshflag = true;

                        // Same sequence for LinkedIn: show message, fetch through the list control
                        // with the LinkedIn token, then merge.
                        VisibleRefreshAlert(gridLinkedinRefreshMessage, txtMessageinvite_Linkedin, "Refreshing Linkedin Contacts..");
                        MainFrameControl.chatColleaguesListControl.autoFetchContact_Linkedin = true;
                        MainFrameControl.chatColleaguesListControl.GetLinkedinContacts(MainFrameControl.Linkedin_AccessToken);
                        RefreshLinkedinContatcts();

                        ISLinkedinRefreshflag = false;
                    }
                }
                else if (SelectedTab == "Outlook".ToString())
                {
                    fetchOutlookContact();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshContatcs Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Called when a LinkedIn profile image has been downloaded. Writes the new photo path into
        /// the first row with that colleague ID, first in the full table and then, on the UI
        /// thread, in the page bound to the list. Both need it because the page rows are separate
        /// copies made by ImportRow. Does nothing until the LinkedIn table exists.
        /// </summary>
        public void RefreshLinkeidnDownloadImages(string collid, string Preview_URL)
        {
            try
            {
                if (Linkedincontacts != null)
                {
                    DataRow[] rows = Linkedincontacts.Select("chatColleagueID = '" + collid + "'");
                    if (rows.Length > 0)
                    {
                        rows[0]["chatPhoto"] = Preview_URL;
                    }

                    // Invoke waits for the UI update; changing the bound row is what makes the
                    // list redraw the image.
                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate ()
                    {
                        try
                        {
                            if (colleagueLinkedinListView != null && colleagueLinkedinListView.DataContext != null)
                            {
                                DataTable ListboxDataTable = colleagueLinkedinListView.DataContext as DataTable;

                                if (ListboxDataTable != null)
                                {
                                    DataRow[] rows1 = ListboxDataTable.Select("chatColleagueID = '" + collid + "'");
                                    if (rows1.Length > 0)
                                    {
                                        rows1[0]["chatPhoto"] = Preview_URL;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("RefreshLinkeidnDownloadImages Ex_colleagueLinkedinListView" + ex.Message.ToString(), LoggingLevel.Error);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkeidnDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Google counterpart of RefreshLinkeidnDownloadImages; Google rows are matched on
        /// chatEmailID, so collugid is compared against the email address column.
        /// </summary>
        public void RefreshGoogleDownloadImages(string collugid, string Preview_URL)
        {
            try
            {
                if (Googlecontacts != null)
                {
                    DataRow[] rows = Googlecontacts.Select("chatEmailID = '" + collugid + "'");

                    if (rows.Length > 0)
                    {
                        rows[0]["chatPhoto"] = Preview_URL;
                    }

                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate ()
                    {
                        try
                        {
                            if (colleagueGoogleListView != null && colleagueGoogleListView.DataContext != null)
                            {
                                DataTable ListboxDataTable = colleagueGoogleListView.DataContext as DataTable;
                                
                                if (ListboxDataTable != null)
                                {
                                    DataRow[] rows1 = ListboxDataTable.Select("chatEmailID = '" + collugid + "'");
                                    if (rows1.Length > 0)
                                    {
                                        rows1[0]["chatPhoto"] = Preview_URL;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("RefreshGoogleDownloadImages Ex_ListboxDataTable" + ex.Message.ToString(), LoggingLevel.Error);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshGoogleDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
         }

        /// <summary>
        /// Merges a freshly built Outlook table into the existing one without rebinding, so the
        /// list keeps its paging and scroll position. Each new row, identified by email and never
        /// the signed-in user's own address, goes into the full table and, where it is visible,
        /// into the bound page; new rows also feed the autocomplete pool. If either table is
        /// missing it instead shows a timed message.
        /// </summary>
        public void RefreshOutlookContatcts()
        {
            try
            {
                Helper.WriteToLogFile("RefreshOutlookContatcts ---1", LoggingLevel.Error);

                DataTable Outlookcontacts_refresh = GetContacts(Outlookquery, MainFrameControl.chatColleaguesListControl.chatOutlookColleagueMasterList);
                if (Outlookcontacts_refresh != null && Outlookcontacts != null)
                {
                    DataTable ListboxDataTable = null;
                    // Empty copy of the refreshed schema that collects only the rows found to be
                    // new, later handed to SetAutocompletebox.
                    DataTable returnDataTable = Outlookcontacts_refresh.Clone();                    
                    ListboxDataTable = null;

                    // The bound page is read on the UI thread before the loop; null means the list
                    // has no page yet, and the group branch then skips the page.
                    this.Dispatcher.Invoke(delegate ()
                    {
                        CollapsedRefreshAlert(gridOutlookRefreshMessage, txtMessageinvite_Outlook, "");

                        if (colleagueoutlokListView != null && colleagueoutlokListView.DataContext != null)
                        {
                            ListboxDataTable = colleagueoutlokListView.DataContext as DataTable;
                        }
                    });

                    for (int i = 0; i < Outlookcontacts_refresh.Rows.Count; i++)
                    {
                        // Fills the image and placeholder visibility columns of the refreshed row
                        // before its values are copied anywhere.
                        DisplayPlaceHolder(Outlookcontacts_refresh.Rows[i]);

                        // The signed-in user's own address is never added; both sides are
                        // lowercased so the match ignores case.
                        if (Outlookcontacts_refresh.Rows[i]["chatEmailID"] != null && Outlookcontacts_refresh.Rows[i]["chatEmailID"].ToString().ToLower() != MainFrameControl.CurrentSite.UserID.ToLower())
                        {
                            string NewEmailIDforOutlook = Outlookcontacts_refresh.Rows[i]["chatEmailID"].ToString();
                            // Rows already present by email are skipped, so repeated refreshes
                            // only add new contacts.
                            DataRow[] rowsOutlook = Outlookcontacts.Select("chatEmailID = '" + NewEmailIDforOutlook + "'");

                            if (rowsOutlook.Length == 0)
                            {
                                returnDataTable.Rows.Add(Outlookcontacts_refresh.Rows[i].ItemArray);

                                DataRow newrow1 = Outlookcontacts.NewRow();
                                newrow1.ItemArray = Outlookcontacts_refresh.Rows[i].ItemArray;
                                // SameGroup contacts are inserted at index 1, just after the row
                                // at index 0, which is the AllInvite row GetContacts places first
                                // or the header added here when no AllInvite row exists, so new
                                // colleagues appear at the top of their group.
                                if (Outlookcontacts_refresh.Rows[i]["chatPresenceType"].ToString() == ((int)ContactPresenceType.SameGroup).ToString())
                                {
                                    DataRow[] searchResults = Outlookcontacts.Select("chatPresenceType = '" + (int)ContactPresenceType.AllInvite + "'");

                                    if (searchResults.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(Outlookcontacts, MainFrameControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                    }

                                    Outlookcontacts.Rows.InsertAt(newrow1, 1);

                                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate ()
                                    {
                                        // The page gets the same insertion at index 1, because the
                                        // top of the list is always part of the loaded page.
                                        if (ListboxDataTable != null)
                                        {
                                            DataRow newrow2 = ListboxDataTable.NewRow();
                                            newrow2.ItemArray = Outlookcontacts_refresh.Rows[i].ItemArray;
                                            DataRow[] searchResults1 = ListboxDataTable.Select("chatPresenceType = '" + (int)ContactPresenceType.AllInvite + "'");
                                            if(searchResults1.Length == 0)
                                            {
                                                MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(ListboxDataTable, MainFrameControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                            }
                                            
                                            ListboxDataTable.Rows.InsertAt(newrow2, 1);
                                        }
                                    }));
                                }
                                else
                                {
                                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate ()
                                    {
                                    // Non-group rows go at the end. The page only receives them
                                    // when it already holds every row of the full table, and the
                                    // counts are compared before the full-table add below;
                                    // otherwise scrolling copies the row in later. Example: full
                                    // 40 and page 40 appends to both; full 70 and page 30 updates
                                    // only the full table.
                                    if (Outlookcontacts.Rows.Count == ListboxDataTable.Rows.Count)
                                    {
                                        DataRow[] searchResults1 = ListboxDataTable.Select("chatPresenceType = '" + (int)ContactPresenceType.Other + "'");

                                        if (searchResults1.Length == 0)
                                        {
                                            MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(ListboxDataTable);
                                        }
                                        ListboxDataTable.Rows.Add(Outlookcontacts_refresh.Rows[i].ItemArray);
                                    }
                                    }));

                                    // The Other header is added to the full table the first time a
                                    // non-group row arrives, matching what was done for the page.
                                    DataRow[] searchResults = Outlookcontacts.Select("chatPresenceType = '" + (int)ContactPresenceType.Other + "'");
                                    if (searchResults.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(Outlookcontacts);
                                    }

                                    Outlookcontacts.Rows.Add(newrow1);
                                }
                            }
                        }
                    }

                    // Only the new rows go to the autocomplete pool; rows already present were
                    // added when the tab was first loaded.
                    if (returnDataTable != null && returnDataTable.Rows.Count > 0)
                    {
                        SetAutocompletebox(returnDataTable);
                    }

                    // Items.Refresh redraws the list so inserted rows and the changed visibility
                    // columns are shown.
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate ()
                    {
                        if (colleagueoutlokListView != null && colleagueoutlokListView.Items != null)
                        {
                            colleagueoutlokListView.Items.Refresh();
                        }
                    }));
                }
                else
                {
                    // With nothing to merge a message is shown for one timer interval: "No Outlook
                    // contacts present." when the master list exists and has no rows, otherwise a
                    // please-wait text.
                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate ()
                    {
                        if (OutlookSuccessFailedTimer != null)
                        {
                            OutlookSuccessFailedTimer.Start();
                            string Message = "Fetching outlook contacts. Please wait..";
                            if (MainFrameControl.chatColleaguesListControl.chatOutlookColleagueMasterList != null && MainFrameControl.chatColleaguesListControl.chatOutlookColleagueMasterList.Rows.Count == 0)
                            {
                                Message = "No Outlook contacts present.";
                            }
                            VisibleRefreshAlert(gridOutlookRefreshMessage, txtMessageinvite_Outlook, Message);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkeidnDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Sets two string visibility columns read by the row template. The placeholder stays
        /// visible unless chatPhoto holds a non-empty path other than the default user image.
        /// Example: an empty photo or the default image keeps the placeholder; a downloaded file
        /// path shows the photo instead.
        /// </summary>
        private void DisplayPlaceHolder(DataRow dataRow)
        {
            dataRow["gridProfileImageVisibility"] = "Collapsed";
            dataRow["gridProfilePlaceHolderVisibility"] = "Visible";

            if (!string.IsNullOrEmpty(dataRow["chatPhoto"].ToString()) && !dataRow["chatphoto"].ToString().Equals("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"))
            {
                dataRow["gridProfileImageVisibility"] = "Visible";
                dataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";
            }
        }

        /// <summary>
        /// Posts the change with BeginInvoke, so it may be called from any thread and returns
        /// before the text is set.
        /// </summary>
        public void VisibleRefreshAlert(Grid RefreshGrid, TextBlock txtmessageblock, string Title)
        {
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate
            {
                txtmessageblock.Text = Title;
                RefreshGrid.Visibility = System.Windows.Visibility.Visible;
            }));
        }

        /// <summary>
        /// Hides a message grid the same queued way, returning at once.
        /// </summary>
        public void CollapsedRefreshAlert(Grid RefreshGrid, TextBlock txtmessageblock, string Title)
        {
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate
            {
                txtmessageblock.Text = Title;
                RefreshGrid.Visibility = System.Windows.Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// One-shot: the timer stops on its first tick and the Outlook message is hidden and its
        /// text cleared, so SetListboxTab no longer shows it on tab switches.
        /// </summary>
        private void OutlookSuccessFailedTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside OutlookSuccessFailedTimer_Tick ----", LoggingLevel.Verbose);            

            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate
            {
                if (OutlookSuccessFailedTimer != null)
                {
                    OutlookSuccessFailedTimer.Stop();
                    CollapsedRefreshAlert(gridOutlookRefreshMessage, txtMessageinvite_Outlook, "");
                }
            }));
        }

        /// <summary>
        /// Same one-shot hide for the LinkedIn message.
        /// </summary>
        private void LinkedinSuccessFailedTimer_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate
            {
                if (LinkedinSuccessFailedTimer != null)
                {
                    LinkedinSuccessFailedTimer.Stop();
                    CollapsedRefreshAlert(gridLinkedinRefreshMessage, txtMessageinvite_Linkedin, "");
                }
            }));
        }

        #endregion "Team Tab"

        #region "Header"

        /// <summary>
        /// Chooses what the content area shows for one tab, queued on the dispatcher. With
        /// contacts, that tab's list is shown and every connect prompt and the no-contacts text are
        /// hidden. Without, no list shows; Outlook shows its prompt, while Google and LinkedIn show
        /// the no-contacts text when an access token is present and their connect prompt when it is
        /// empty. Only that tab's refresh message grid can be visible, and only when its text is
        /// non-empty.
        /// </summary>
        private void SetListboxTab(string TabID)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(delegate ()
                {
                    if (TabID == "Outlook")
                    {
                        if (Outlookcontacts != null)
                        {
                            Google.Visibility = System.Windows.Visibility.Collapsed;
                            Outlook.Visibility = System.Windows.Visibility.Collapsed;
                            Linkedin.Visibility = System.Windows.Visibility.Collapsed;

                            colleagueLinkedinListView.Visibility = System.Windows.Visibility.Collapsed;
                            colleagueGoogleListView.Visibility = System.Windows.Visibility.Collapsed;
                            colleagueoutlokListView.Visibility = System.Windows.Visibility.Visible;

                            NoContacts.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            colleagueLinkedinListView.Visibility = System.Windows.Visibility.Collapsed;
                            colleagueGoogleListView.Visibility = System.Windows.Visibility.Collapsed;
                            colleagueoutlokListView.Visibility = System.Windows.Visibility.Collapsed;

                            Google.Visibility = System.Windows.Visibility.Collapsed;
                            Outlook.Visibility = System.Windows.Visibility.Visible;
                            Linkedin.Visibility = System.Windows.Visibility.Collapsed;

                            NoContacts.Visibility = System.Windows.Visibility.Collapsed;
                        }

                        // A non-empty text means a refresh message is still pending for this tab,
                        // so it reappears when the user switches back.
                        if (txtMessageinvite_Outlook.Text != "")
                        {
                            gridLinkedinRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                            gridGoogleRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                            gridOutlookRefreshMessage.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            gridLinkedinRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                            gridGoogleRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                            gridOutlookRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    else if (TabID == "Google")
                    {
                        if (Googlecontacts != null)
                        {
                            Google.Visibility = System.Windows.Visibility.Collapsed;
                            Outlook.Visibility = System.Windows.Visibility.Collapsed;
                            Linkedin.Visibility = System.Windows.Visibility.Collapsed;

                            colleagueLinkedinListView.Visibility = System.Windows.Visibility.Collapsed;
                            colleagueGoogleListView.Visibility = System.Windows.Visibility.Visible;
                            colleagueoutlokListView.Visibility = System.Windows.Visibility.Collapsed;

                            NoContacts.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            colleagueLinkedinListView.Visibility = System.Windows.Visibility.Collapsed;
                            colleagueGoogleListView.Visibility = System.Windows.Visibility.Collapsed;
                            colleagueoutlokListView.Visibility = System.Windows.Visibility.Collapsed;

                            // Compared only with string.Empty: a non-empty token means the account
                            // is connected, so the empty state is shown as no contacts rather than
                            // the connect button.
                            if (MainFrameControl.Google_AccessToken != string.Empty)
                            {
                                Google.Visibility = System.Windows.Visibility.Collapsed;
                                NoContacts.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                Google.Visibility = System.Windows.Visibility.Visible;
                                NoContacts.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            Outlook.Visibility = System.Windows.Visibility.Collapsed;
                            Linkedin.Visibility = System.Windows.Visibility.Collapsed;
                        }

                        if (txtMessageinvite_Google.Text != "")
                        {
                            gridLinkedinRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                            gridGoogleRefreshMessage.Visibility = System.Windows.Visibility.Visible;
                            gridOutlookRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            gridLinkedinRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                            gridGoogleRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                            gridOutlookRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    else if (TabID == "Linkedin")
                    {
                        if (Linkedincontacts != null)
                        {
                            Google.Visibility = System.Windows.Visibility.Collapsed;
                            Outlook.Visibility = System.Windows.Visibility.Collapsed;
                            Linkedin.Visibility = System.Windows.Visibility.Collapsed;

                            colleagueLinkedinListView.Visibility = System.Windows.Visibility.Visible;
                            colleagueGoogleListView.Visibility = System.Windows.Visibility.Collapsed;
                            colleagueoutlokListView.Visibility = System.Windows.Visibility.Collapsed;

                            NoContacts.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            colleagueLinkedinListView.Visibility = System.Windows.Visibility.Collapsed;
                            colleagueGoogleListView.Visibility = System.Windows.Visibility.Collapsed;
                            colleagueoutlokListView.Visibility = System.Windows.Visibility.Collapsed;

                            Google.Visibility = System.Windows.Visibility.Collapsed;
                            Outlook.Visibility = System.Windows.Visibility.Collapsed;

                            // Same token test for LinkedIn, deciding between the no-contacts text
                            // and the connect prompt.
                            if (MainFrameControl.Linkedin_AccessToken != string.Empty)
                            {
                                Linkedin.Visibility = System.Windows.Visibility.Collapsed;
                                NoContacts.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                Linkedin.Visibility = System.Windows.Visibility.Visible;
                                NoContacts.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }

                        if (txtMessageinvite_Linkedin.Text != "")
                        {
                            gridLinkedinRefreshMessage.Visibility = System.Windows.Visibility.Visible;
                            gridGoogleRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                            gridOutlookRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            gridLinkedinRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                            gridGoogleRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                            gridOutlookRefreshMessage.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetListboxTab Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Connect prompts hand over to the colleague list control's own button handlers, and only
        /// once its master list has loaded.
        /// </summary>
        private void Google_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    MainFrameControl.chatColleaguesListControl.btnGoogle_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Google_Click Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// fetchOutlookContact runs on a thread-pool thread so the window stays responsive during
        /// the fetch.
        /// </summary>
        private void Outlook_Click(object sender, RoutedEventArgs e)
        {
            DoWorkDelegate fetchOutlookContactDelegate = new DoWorkDelegate(this.fetchOutlookContact);
            fetchOutlookContactDelegate.BeginInvoke(null, null);
        }

        /// <summary>
        /// Starts an Outlook contact fetch in the list control and merges the result into this
        /// window. ISOutlookRefreshflag stops overlapping runs from the prompt button and
        /// RefreshContatcs. Both list-control flags are set before the fetch is started.
        /// </summary>
        public void fetchOutlookContact()
        {
            if (MainFrameControl.chatColleaguesListControl != null &&
                 MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null &&
                 ISOutlookRefreshflag == false)
            {
                ISOutlookRefreshflag = true;

                VisibleRefreshAlert(gridOutlookRefreshMessage, txtMessageinvite_Outlook, "Refreshing Outlook Contacts..");
                MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook = true;
                MainFrameControl.chatColleaguesListControl.fetchOutlookContactsFromInviteScreen = true;
                MainFrameControl.chatColleaguesListControl.StartFetchOutllokContactThread();
                // If the merge finds nothing, RefreshOutlookContatcts shows the timed please-wait
                // or no-contacts message instead.
                RefreshOutlookContatcts();

                ISOutlookRefreshflag = false;
            }
        }

        /// <summary>
        /// LinkedIn connect prompt, handled like Google_Click.
        /// </summary>
        private void Linkedin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    MainFrameControl.chatColleaguesListControl.btnLinkedin_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Linkedin_Click Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Tab header handlers, also called with nulls for programmatic selection. Each runs on the
        /// dispatcher at Background priority, sets SelectedTab, highlights only its own header and
        /// shows the tab's content.
        /// </summary>
        private void txtOutlook_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate ()
           {
               setOutlookTabVisiblity(true);
               SelectedTab = "Outlook";
               setLinkedinTabVisiblity(false);
               setGoogleTabVisiblity(false);

               SetListboxTab("Outlook");
           }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void txtGoogle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                // The order relative to setting SelectedTab does not matter: SetListboxTab uses
                // its argument, not SelectedTab.
                SetListboxTab("Google");
                SelectedTab = "Google";
                setOutlookTabVisiblity(false);
                setLinkedinTabVisiblity(false);
                setGoogleTabVisiblity(true);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void txtLinkedin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                SetListboxTab("Linkedin");
                SelectedTab = "Linkedin";
                setOutlookTabVisiblity(false);
                setLinkedinTabVisiblity(true);
                setGoogleTabVisiblity(false);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Fills the header with the accent brush when selected and makes it transparent otherwise;
        /// the Google and LinkedIn versions below work the same way on their headers.
        /// </summary>
        private void setOutlookTabVisiblity(bool pisVisible)
        {
            if (pisVisible)
            {
                gridTabOutlook.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF15ADE2");
            }
            else
            {
                gridTabOutlook.Background = System.Windows.Media.Brushes.Transparent;
            }
        }

        private void setLinkedinTabVisiblity(bool pisVisible)
        {
            if (pisVisible)
            {
                gridTabLinkedin.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF15ADE2");
            }
            else
            {
                gridTabLinkedin.Background = System.Windows.Media.Brushes.Transparent;
            }
        }

        private void setGoogleTabVisiblity(bool pisVisible)
        {
            if (pisVisible)
            {
                gridTabGoogle.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF15ADE2");
            }
            else
            {
                gridTabGoogle.Background = System.Windows.Media.Brushes.Transparent;
            }
        }
        #endregion "Header"

        #region "Search New Invitation"

        /// <summary>
        /// Adds a table's contact rows to the suggestion pool and rebinds the autocomplete box, on
        /// the dispatcher. Invitecolllist is a plain List with no change notification, so the box
        /// only sees new items when ItemsSource is set to null and back. A null table just rebinds.
        /// </summary>
        public void SetAutocompletebox(DataTable contactstable)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    if (contactstable != null)
                    {
                        Autocompleteserchcontacts(contactstable);
                    }
                    TeamSearch.ItemsSource = null;
                    TeamSearch.ItemsSource = Invitecolllist;
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetAutocompletebox Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Appends one suggestion per row, skipping rows of presence AllInvite or Other, the rows
        /// GetContacts takes without a tab filter. It never clears the pool, so each call adds to
        /// it. Each suggestion gets its source icon and photo.
        /// </summary>
        public void Autocompleteserchcontacts(DataTable Outlookcontacts)
        {
            try
            {
                if (Outlookcontacts != null)
                {
                    DataRowCollection drc = Outlookcontacts.Rows;
                    foreach (DataRow dr in drc)
                    {
                        if (dr["chatPresenceType"].ToString() != ((int)ContactPresenceType.AllInvite).ToString())
                        {
                            if (dr["chatPresenceType"].ToString() != ((int)ContactPresenceType.Other).ToString())
                            {
                                Invitecolleagueslist invitecollegueobj = new Invitecolleagueslist();

                                // ID, name, photo, address, type and presence are copied as text;
                                // InviteTypeID and InviteDomainType drive the icon here and the
                                // grouping in GetTeamOrGroupIDs later.
                                invitecollegueobj.ID = dr["chatColleagueID"].ToString();
                                invitecollegueobj.Name = dr["chatScreenname"].ToString();
                                invitecollegueobj.ImageFilePath = dr["chatPhoto"].ToString();
                                invitecollegueobj.EmailId = dr["chatEmailID"].ToString();
                                invitecollegueobj.InviteTypeID = dr["chatType"].ToString();
                                invitecollegueobj.InviteDomainType = dr["chatPresenceType"].ToString();
                                SetEmailTypeImageinAutocompleteBox(invitecollegueobj);

                                BitmapImage imgsource = null;
                                try
                                {
                                    // The photo path may not load; the fallback keeps the
                                    // suggestion with the default user image.
                                    imgsource = Helper.GetBitmapImage(invitecollegueobj.ImageFilePath, UriKind.RelativeOrAbsolute);
                                }
                                catch (Exception)
                                {
                                    imgsource = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                                }

                                invitecollegueobj.Imagebitmap = imgsource;
                                Invitecolllist.Add(invitecollegueobj); ;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Autocompleteserchcontacts Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Picks the source icon from InviteTypeID. Typed addresses built by CreateControl have no
        /// InviteTypeID, so they, like any unknown type, get EmptyImage.
        /// </summary>
        public void SetEmailTypeImageinAutocompleteBox(Invitecolleagueslist invitecollegueobj)
        {
            if (invitecollegueobj != null)
            {
                if (invitecollegueobj.InviteTypeID == ((int)ContactType.Outlook).ToString())
                {
                    invitecollegueobj.ImageEmailType = OutlookImage;
                }
                else if (invitecollegueobj.InviteTypeID == ((int)ContactType.Linkedin).ToString())
                {
                    invitecollegueobj.ImageEmailType = LinkedinImage;
                }
                else if (invitecollegueobj.InviteTypeID == ((int)ContactType.Google).ToString())
                {
                    invitecollegueobj.ImageEmailType = GoogleImage;
                }
                else
                {
                    invitecollegueobj.ImageEmailType = EmptyImage;
                }
            }
        }

        /// <summary>
        /// When the drop-down closes with a selection whose name equals the typed text, that
        /// contact becomes a chip; otherwise the typed text is parsed as addresses. Nothing happens
        /// without a selection.
        /// </summary>
        private void TeamSearch_DropDownClosing(object sender, RoutedPropertyChangingEventArgs<bool> e)
        {
            if (this.TeamSearch.SelectedItem != null)
            {
                if (this.TeamSearch.Text.Trim() == (this.TeamSearch.SelectedItem as Invitecolleagueslist).Name)
                {
                    Invitecolleagueslist selecteditem = this.TeamSearch.SelectedItem as Invitecolleagueslist;
                    AddTeamControl(selecteditem);
                }
                else
                {
                    CreateControl();
                }
            }
        }

        private void TeamSearch_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return, Tab, Space, comma and Oem1, the semicolon key on a US layout, end an entry
            // and turn the typed text into chips.
            if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Oem1 || e.Key == Key.Space || e.Key == Key.OemComma)
            {
                CreateControl();
            }
        }

        /// <summary>
        /// Only records that text was pasted; the paste itself goes ahead, and the following
        /// TextChanged turns the whole box text into chips. Non-text pastes are ignored.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            bool isText = e.SourceDataObject.GetDataPresent(DataFormats.Text, true);
            if (!isText) return;

            string text = e.SourceDataObject.GetData(DataFormats.Text) as string;
            IsPasteDone = true;
        }

        /// <summary>
        /// Set by OnPaste and consumed by the next TextChanged.
        /// </summary>
        bool IsPasteDone = false;
        private void TeamSearch_TextChanged(object sender, RoutedEventArgs e)
        {
            if (IsPasteDone)
            {
                // Cleared before CreateControl because AddTeamControl empties the text, which
                // raises TextChanged again; with the flag still set that would parse the text a
                // second time.
                IsPasteDone = false;
                CreateControl();
            }
            IsPasteDone = false;
        }

        public void CreateControl()
        {
            string emailaddress = this.TeamSearch.Text.Trim();
            string[] sepratedEmails = emailaddress.Split(new char[] { ';', ',' });
            foreach (string EmialID in sepratedEmails)
            {
                if (IsEmailaddressValid(EmialID))
                {
                    try
                    {
                        Invitecolleagueslist invitecollegueobj = new Invitecolleagueslist();
                        invitecollegueobj.ID = EmialID;
                        invitecollegueobj.Name = EmialID;
                        invitecollegueobj.ImageFilePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        invitecollegueobj.EmailId = EmialID;
                        SetEmailTypeImageinAutocompleteBox(invitecollegueobj);

                        BitmapImage imgsource = null;
                        try
                        {
                            imgsource = Helper.GetBitmapImage(invitecollegueobj.ImageFilePath, UriKind.RelativeOrAbsolute);
                        }
                        catch (Exception)
                        {
                            imgsource = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                        }

                        invitecollegueobj.Imagebitmap = imgsource;
                        // Added to the pool first so that AddTeamControl's Remove takes it out
                        // again; if the chip is later removed, the address stays available as a
                        // suggestion.
                        Invitecolllist.Add(invitecollegueobj);
                        AddTeamControl(invitecollegueobj);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("TeamSearch_KeyUp Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                    }
                }
            }
        }

        public bool IsEmailaddressValid(string EmailId)
        {
            string emailAddress = EmailId;
            Regex rx = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,4})+)$");
            System.Text.RegularExpressions.Match match = rx.Match(emailAddress);
            if (match.Success) return true;
            else return false;
        }

        /// <summary>
        /// Looks for the checkbox only in the list of the tab currently on screen.
        /// </summary>
        public CheckBox GetCheckbox(string ChatcolleaguesID)
        {
            return GetOutlookcolleaguesChekbox(ChatcolleaguesID);
        }

        /// <summary>
        /// Finds the item whose chatColleagueID matches and then the checkbox named
        /// chkBoxsameoutlookItem inside its data template. Returns null when no tab is selected, no
        /// row matches, or any step throws, for example when the item has no generated container,
        /// because the exception is caught.
        /// </summary>
        public CheckBox GetOutlookcolleaguesChekbox(string ChatcolleaguesID)
        {
            try
            {
                ListBox selectiontab = GetSelectedTabListView();
                if (selectiontab != null)
                {
                    foreach (DataRowView item in selectiontab.Items)
                    {
                        if (item.Row["chatColleagueID"].ToString() == ChatcolleaguesID)
                        {
                            // Items are DataRowView objects of the bound page; the lookup goes
                            // from item to its ListBoxItem, then to the ContentPresenter that
                            // applies the template.
                            ListBoxItem _lvi = (ListBoxItem)selectiontab.ItemContainerGenerator.ContainerFromItem(item);
                            ContentPresenter _cp = FindVisualChild<ContentPresenter>(_lvi);
                            DataTemplate _dt = _cp.ContentTemplate;

                            CheckBox _cb = (CheckBox)_dt.FindName("chkBoxsameoutlookItem", _cp);
                            return _cb;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetOutlookcolleaguesChekbox Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }

            return null;
        }

        /// <summary>
        /// Maps SelectedTab to its list; null before any tab has been selected.
        /// </summary>
        public ListBox GetSelectedTabListView()
        {
            if (SelectedTab == "Outlook")
            {
                return colleagueoutlokListView;
            }
            else if (SelectedTab == "Google")
            {
                return colleagueGoogleListView;
            }
            else if (SelectedTab == "Linkedin")
            {
                return colleagueLinkedinListView;
            }

            return null;
        }

        /// <summary>
        /// Maps SelectedTab to its full table; null before a tab is selected or while that tab has
        /// no contacts.
        /// </summary>
        public DataTable GetSelectedTabMainDataTable()
        {
            if (SelectedTab == "Outlook")
            {
                return Outlookcontacts;
            }
            else if (SelectedTab == "Google")
            {
                return Googlecontacts;
            }
            else if (SelectedTab == "Linkedin")
            {
                return Linkedincontacts;
            }

            return null;
        }

        /// <summary>
        /// Depth-first search of the visual tree returning the first descendant of the requested
        /// type, testing each child before its own children. Returns null when none matches or when
        /// the walk throws, for example on a null start.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is childItem)
                        return (childItem)child;
                    else
                    {
                        childItem childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FindVisualChild Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            return null;
        }

        /// <summary>
        /// Turns a contact into a chip and brings every other view of the selection in line. The
        /// contact leaves the suggestion pool before its checkbox is ticked: the Checked handler
        /// looks the ID up in the pool, finds nothing and so adds no second chip. The row's
        /// chatweburl then becomes "true" in every table.
        /// </summary>
        public void AddTeamControl(Invitecolleagueslist Teamselecteditem)
        {
            try
            {
                ComposeTeamControl tc = new ComposeTeamControl();
                tc.HorizontalAlignment = HorizontalAlignment.Left;
                tc.VerticalAlignment = VerticalAlignment.Center;
                tc.DataContext = Teamselecteditem;
                // The close area of each chip is wired here and unwired in Dispose.
                tc.imgCloseGrid.MouseLeftButtonUp += imgCloseGrid_MouseLeftButtonUp;
                // The last item of TeamWrapPanel holds the search box, so inserting at Count-1
                // keeps chips to its left in the order they were added.
                TeamWrapPanel.Items.Insert(TeamWrapPanel.Items.Count - 1, tc);
                Invitecolllist.Remove(Teamselecteditem);
                TeamSearch.Text = "";
                // Rebinding is needed because the pool is a plain List.
                TeamSearch.ItemsSource = null;
                TeamSearch.ItemsSource = Invitecolllist;

                CheckBox chk = GetCheckbox(Teamselecteditem.ID);
                if (chk != null)
                {
                    chk.IsChecked = true;
                }
                SetcolleaguesChekbox(Teamselecteditem.ID, "true");
                IsInviteColleaguesEnable();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddTeamControl Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Stores the selection state as text in the chatweburl column of every row with that
        /// colleague ID, in each tab's full table and its bound page. The full table matters
        /// because rows paged in later are copied from it and so arrive with the right state. Page
        /// updates go through Dispatcher.Invoke because the bound tables belong to the UI.
        /// </summary>
        public void SetcolleaguesChekbox(string ChatcolleaguesID, string value)
        {
            try
            {
                if (Outlookcontacts != null)
                {
                    DataRow[] rowsOutlook = Outlookcontacts.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                    if (rowsOutlook.Length > 0)
                    {
                        foreach (DataRow dr in rowsOutlook)
                        {
                            dr["chatweburl"] = value.ToString();
                        }
                    }

                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate ()
                    {
                        if (colleagueoutlokListView != null && colleagueoutlokListView.DataContext != null)
                        {
                            DataTable ListboxDataTable = colleagueoutlokListView.DataContext as DataTable;

                            if (ListboxDataTable != null)
                            {
                                DataRow[] rows1 = ListboxDataTable.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                                if (rows1.Length > 0)
                                {
                                    foreach (DataRow dr in rows1)
                                    {
                                        dr["chatweburl"] = value.ToString();
                                    }
                                }
                            }
                        }
                    }));
                }

                if (Googlecontacts != null)
                {
                    DataRow[] rowsGoogle = Googlecontacts.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                    if (rowsGoogle.Length > 0)
                    {
                        foreach (DataRow dr in rowsGoogle)
                        {
                            dr["chatweburl"] = value.ToString();
                        }
                    }

                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate ()
                    {
                        if (colleagueGoogleListView != null && colleagueGoogleListView.DataContext != null)
                        {
                            DataTable ListboxDataTable = colleagueGoogleListView.DataContext as DataTable;

                            if (ListboxDataTable != null)
                            {
                                DataRow[] rows1 = ListboxDataTable.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                                if (rows1.Length > 0)
                                {
                                    foreach (DataRow dr in rows1)
                                    {
                                        dr["chatweburl"] = value.ToString();
                                    }
                                }
                            }
                        }
                    }));
                }

                if (Linkedincontacts != null)
                {
                    DataRow[] rowsLinkedin = Linkedincontacts.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                    if (rowsLinkedin.Length > 0)
                    {
                        foreach (DataRow dr in rowsLinkedin)
                        {
                            dr["chatweburl"] = value.ToString();
                        }
                    }

                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate ()
                    {
                        if (colleagueLinkedinListView != null && colleagueLinkedinListView.DataContext != null)
                        {
                            DataTable ListboxDataTable = colleagueLinkedinListView.DataContext as DataTable;

                            if (ListboxDataTable != null)
                            {
                                DataRow[] rows1 = ListboxDataTable.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                                if (rows1.Length > 0)
                                {
                                    foreach (DataRow dr in rows1)
                                    {
                                        dr["chatweburl"] = value.ToString();
                                    }
                                }
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetcolleaguesChekbox Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        

        /// <summary>
        /// The close grid's Tag is expected to hold its chip; RemoveTeamControl ignores a null.
        /// </summary>
        private void imgCloseGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Grid getCloseId = sender as Grid;
            ComposeTeamControl deletecontrol = getCloseId.Tag as ComposeTeamControl;
            RemoveTeamControl(deletecontrol);
            FocusAutocompletebox();
        }

        /// <summary>
        /// Reverses AddTeamControl: removes the chip, returns its item to the suggestion pool,
        /// clears any box selection, unticks the row checkbox and writes "false" to chatweburl.
        /// Unticking raises the Unchecked handler, which then finds no chip and does nothing.
        /// </summary>
        public void RemoveTeamControl(ComposeTeamControl Teamcontrol)
        {
            if (Teamcontrol != null)
            {
                TeamWrapPanel.Items.Remove(Teamcontrol);
                Invitecolllist.Add(Teamcontrol.DataContext as Invitecolleagueslist);
                TeamSearch.ItemsSource = null;
                TeamSearch.ItemsSource = Invitecolllist;
                TeamSearch.SelectedItem = null;
                CheckBox chk = GetCheckbox((Teamcontrol.DataContext as Invitecolleagueslist).ID);
                if (chk != null)
                {
                    chk.IsChecked = false;
                }
                SetcolleaguesChekbox((Teamcontrol.DataContext as Invitecolleagueslist).ID, "false");
            }
            IsInviteColleaguesEnable();
        }

        #endregion "Search New Invitation"


        #region Invitecolleagues service...

        /// <summary>
        /// Invitecolleague service called.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShareMessage_Click(object sender, RoutedEventArgs e)
        {
            // Sends the invitation for the current chips. IsSameDomainorOther sets
            // IsotherdomainAllowed before GetTeamOrGroupIDs reads it. Sending needs at least one
            // chip and a non-empty address list; the button then gives way to a progress bar,
            // Invitecount goes up by one and CallInvitecollService runs on a thread-pool thread.
            // Without addresses nothing is sent and the response text is set to "Success".
            try
            {
                #region "Invite Users"

                IsotherdomainAllowed = true;
                IsSameDomainorOther();
                if (IsotherdomainAllowed)
                {
                    // Also rebuilds the two LinkedIn payload fields as a side effect.
                    string EmailIDs = GetTeamOrGroupIDs();
                    if (IsInviteColleaguesEnable() && EmailIDs != string.Empty)
                    {
                        btnShareMessage.Visibility = System.Windows.Visibility.Collapsed;
                        SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                        this.Invitecount = this.Invitecount + 1;
                        DoWorkOneArgDelegate InviteColleaguesDeleget = new DoWorkOneArgDelegate(this.CallInvitecollService);
                        InviteColleaguesDeleget.BeginInvoke(EmailIDs, null, null);

                        string eventCategory = "Invitations";
                        string eventAction = "Invitations Sent";
                        string eventLabel = "Count : " + EmailIDs.Split(',').GetLength(0);
                        SeldaTra.GoogleAnalyticsLogger.LogEvent(eventCategory, eventAction, eventLabel, null);
                    }
                    else
                    {
                        lstrInviteUserJSON = "Success";
                    }
                }     
                #endregion "Invite Users"
             }
            catch (Exception ex)
            {
                // An exception before sending restores the button so the user can retry.
                SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                btnShareMessage.Visibility = System.Windows.Visibility.Visible;
                Helper.WriteToLogFile("btnShareMessage_Click Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Posts the SameGroup LinkedIn mailbox XML with the stored access token and records
        /// "Success" when the request returns "Created", otherwise "#error". Invitecount is
        /// decremented on both paths before IsSuccessInvitation runs with no addresses, so the
        /// count must have been raised for this request beforehand.
        /// </summary>
        public void SendLinkedinInvitation(string LinkedinEmailIDs)
        {
            try
            {
                AuthenticationAccesstoken Authenticationobjc = new AuthenticationAccesstoken(MainFrameControl);
                LinkedinResponceinvite = string.Empty;
                string resultstr = Authenticationobjc.LinkedinWebRequest("POST", "https://api.linkedin.com/v1/people/~/mailbox?oauth2_access_token=" + MainFrameControl.Linkedin_AccessToken, LinkedinEmailIDs, string.Empty);
                Invitecount = Invitecount - 1;
                if (resultstr == "Created")
                {
                    resultstr = "Success";
                }
                else
                {
                    resultstr = "#error";
                }
                LinkedinResponceinvite = resultstr;
                IsSuccessInvitation("");
            }
            catch (Exception ex)
            {
                LinkedinResponceinvite = "#error";
                Invitecount = Invitecount - 1;
                IsSuccessInvitation("");
                Helper.WriteToLogFile("SendLinkedinInvitation Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Same as SendLinkedinInvitation for the Invite-presence payload, recording into
        /// LinkedinResponceinvite_Other.
        /// </summary>
        public void SendLinkedinInvitation_Other(string LinkedinEmailIDs_Other)
        {
            try
            {
                AuthenticationAccesstoken Authenticationobjc = new AuthenticationAccesstoken(MainFrameControl);
                LinkedinResponceinvite_Other = string.Empty;
                string resultstr = Authenticationobjc.LinkedinWebRequest("POST", "https://api.linkedin.com/v1/people/~/mailbox?oauth2_access_token=" + MainFrameControl.Linkedin_AccessToken, LinkedinEmailIDs_Other, string.Empty);
                Invitecount = Invitecount - 1;
                if (resultstr == "Created")
                {
                    resultstr = "Success";
                }
                else
                {
                    resultstr = "#error";
                }
                LinkedinResponceinvite_Other = resultstr;
                IsSuccessInvitation("");
            }
            catch (Exception ex)
            {
                LinkedinResponceinvite_Other = "#error";
                Invitecount = Invitecount - 1;
                IsSuccessInvitation("");
                Helper.WriteToLogFile("SendLinkedinInvitation_Other Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Handles the invite service response on the main frame's dispatcher. The handler
        /// unsubscribes itself first, so one subscription serves exactly one request. If the JSON
        /// holds an error table and the owner reports a suspended domain or deactivated user, this
        /// window closes, logout starts, the error is shown and nothing else happens. Any other
        /// error table turns the response into its message followed by "#error" for
        /// IsSuccessInvitation.
        /// </summary>
        public void OnSendFenroDorInvitationResponseResponse(object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke(new Action(delegate ()
                       {
                           SoldaFen CurrentSoldaFen = (SoldaFen)sender;
                           CurrentSoldaFen.mobjConnector.SendFenroDorInvitationResponseEvent -= OnSendFenroDorInvitationResponseResponse;

                           lstrInviteUserJSON = CurrentSoldaFen.requestData.strResponse;
                           if (lstrInviteUserJSON != string.Empty &&
                               CurrentSoldaFen.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON).Tables["error"] != null)
                           {
                               DataSet tempDataSet = CurrentSoldaFen.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                               bool isdomainsuspendedOruserdeactivatedError = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                               if (isdomainsuspendedOruserdeactivatedError)
                               {
                                   this.Dispatcher.BeginInvoke(new Action(delegate ()
                                   {
                                       this.Close();

                                       UpdateNotificationUIDelegate UpdatedLoggingaroutdelegate = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                       UpdatedLoggingaroutdelegate.BeginInvoke(null, null);

                                       string errmsg = MainFrameControl.getErrorMessageString(tempDataSet);
                                       ConnectorHelper.ShowMessage(errmsg, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                                   }));

                                   return;
                               } 
                           }
                           DataSet ds = CurrentSoldaFen.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);

                           if(ds != null && ds.Tables.Contains("error"))
                           {
                               DataTable dt = ds.Tables["error"];
                               // Only the first error row's message is used; an empty message
                               // leaves the raw response text in place.
                               string message = dt.Rows[0]["message"].ToString();
                               if (message != string.Empty)
                               {
                                   lstrInviteUserJSON = message + "#error";
                               }
                           }                   

                           // strOffsetValue is passed on as the invited addresses, so they can be
                           // removed from the source lists after a success.
                           string emailid = CurrentSoldaFen.requestData.strOffsetValue;
                           
                            IsSuccessInvitation(emailid);
                            // The request object is released only after the outcome has been
                            // handled.
                            CurrentSoldaFen.nullifySoldaFenDataObject(CurrentSoldaFen);

                       }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Runs on a thread-pool thread. The response handler is subscribed before sending so it
        /// cannot miss the reply; the address list then goes to the site's users endpoint. The
        /// returned text is stored and later replaced by the handler with the response data. The
        /// count drops once the send call returns; on an exception the error path drops it and
        /// reports at once.
        /// </summary>
        public void CallInvitecollService(string EmailIDs)
        {
            try
            {
                FenroDorJsonConnector MangoConnector  = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                MangoConnector.FormName = "AddAccount"; 
                lstrInviteUserJSON = string.Empty;
                MangoConnector.SendFenroDorInvitationResponseEvent += OnSendFenroDorInvitationResponseResponse;
                lstrInviteUserJSON = MangoConnector.sendFenroDorInvitation(MainFrameControl.CurrentSite.URL + "/api/users.json", EmailIDs,"",false);
                this.Invitecount = this.Invitecount - 1;
            }
            catch (Exception ex)
            {
                lstrInviteUserJSON = "#error";
                Invitecount = Invitecount - 1;
                IsSuccessInvitation("");
                Helper.WriteToLogFile("CallInvitecollService Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Reports the outcome once no request is pending; while Invitecount is non-zero it only
        /// records the addresses. An empty response, or one containing "UNAUTHORIZED", "#error" or
        /// "Error", counts as failure. On success the server message is shown in the main frame,
        /// invited source contacts are removed, the colleague list is refreshed and this window
        /// closes.
        /// </summary>
        public void IsSuccessInvitation(string emailids)
        {
            try
            {
                // Recorded on every call, so the addresses of the call that finds the count at
                // zero are the ones removed.
                GoogleandOutlookInvitedContacts = emailids;
                if (Invitecount == 0)
                {
                    this.Dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                        btnShareMessage.Visibility = System.Windows.Visibility.Visible;

                        if (lstrInviteUserJSON == string.Empty || lstrInviteUserJSON.Contains("UNAUTHORIZED") || lstrInviteUserJSON.Contains("#error") || lstrInviteUserJSON.Contains("Error"))
                        {
                            // The text before the marker is the server message. Example: "Email
                            // already used#error" shows "Email already used"; a bare "#error"
                            // shows an empty message.
                            if (lstrInviteUserJSON.Contains("#error"))
                            {
                                ConnectorHelper.ShowMessage(lstrInviteUserJSON.Substring(0, lstrInviteUserJSON.IndexOf("#error")), "Error", "OK", "Error", this);
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Error", this);
                            }
                        }
                        else
                        {
                            string message = "Invitation Sent";
                            if (lstrInviteUserJSON != string.Empty)
                            {
                                // A non-empty successful response is parsed again only to read the
                                // message of its first success row; without a success table the
                                // default text stays.
                                FenroDorJsonConnector MangoConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                                DataSet dsUserSuccess = MangoConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                                if (dsUserSuccess.Tables.Contains("success"))
                                {                                    
                                    message = dsUserSuccess.Tables["success"].Rows[0]["message"].ToString();
                                }
                            }
                            
                            if(message == string.Empty)
                            {
                                message = "Invitation Sent";
                            }

                            if (GoogleandOutlookInvitedContacts != string.Empty)
                            {
                                MainFrameControl.chatColleaguesListControl.RemoveInvitedGoogleandOutlookContacts(GoogleandOutlookInvitedContacts);
                            }
                            
                            // On sites with the moderator flag, users of type "S" see the server
                            // message while others are told their request went to the
                            // administrator, worded with the site's singular profile label or
                            // "Colleague".
                            if (MainFrameControl.CurrentSite.isblnemployeeModeratorFlag)
                            {
                                if (MainFrameControl.CurrentSite.userType == "S")
                                {
                                    MainFrameControl.txtMessageinvite.Text = message;
                                }
                                else
                                {
                                    string key_small = string.Empty;
                                    if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_singular))
                                    {
                                        key_small = "Colleague";
                                    }
                                    else
                                    {
                                        key_small = MainFrameControl.CurrentSite.profile_label_singular;
                                    }
                                    MainFrameControl.txtMessageinvite.Text = string.Format("Invite request for {0}(s) has been sent to the administrator.", key_small);
                                }
                            }
                            else
                            {
                                MainFrameControl.txtMessageinvite.Text = message;
                            }
                            // A minimized main window gets a tray balloon instead of the in-window
                            // banner; both paths refresh the colleague list and close this window.
                            if (MainFrameControl.mainApplicationWindowObject.WindowState == System.Windows.WindowState.Minimized)
                            {
                                MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip("FenroDor for Windows", "Invitation sent", BalloonIcon.Info);
                                Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---16", SeldaTra.LoggingLevel.Error);
                                MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                                this.Close();
                            }
                            else
                            {
                                MainFrameControl.gridInviteCollMessage.Visibility = System.Windows.Visibility.Visible;
                                MainFrameControl.MessageInvitecollGridHideTimer.Start();
                                Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---17", SeldaTra.LoggingLevel.Error);
                                MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                                this.Close();
                            }
                        }

                    }), System.Windows.Threading.DispatcherPriority.Background);
                    // Logged from the calling thread whenever the count is zero, before the queued
                    // UI work runs and whatever the outcome.
                    SeldaTra.GoogleAnalyticsLogger.LogEvent("Global Actions", "Invite Colleagues", null, null);
                }
            }
            catch (Exception ex)
            {
                // On an exception the button is restored so the user can try again.
                this.Dispatcher.BeginInvoke(new Action(delegate ()
                {
                    SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    btnShareMessage.Visibility = System.Windows.Visibility.Visible;
                }), System.Windows.Threading.DispatcherPriority.Background);
                Helper.WriteToLogFile("IsSuccessInvitation Ex_" + ex.Message.ToString(), LoggingLevel.Error); ;
            }
        }

        public bool IsSameDomainEmail(string Email)
        {
            string emailAddress = Email;
            bool Issamedomaincollegues = true;
            try
            {
                string domain_email_name = MainFrameControl.CurrentSite.domain_email_name;
                if (domain_email_name != string.Empty && emailAddress.Contains(domain_email_name))
                {
                    Issamedomaincollegues = true;
                }
                else
                {
                    Issamedomaincollegues = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("IsSameDomainEmail Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            return Issamedomaincollegues;
        }

        public void IsSameDomainorOther()
        {
            try
            {
                string GetSameDomainEmail = string.Empty;

                bool IsGolbaldomain = false;
                for (int i = 0; i < TeamWrapPanel.Items.Count; i++)
                {
                    ComposeTeamControl tc = TeamWrapPanel.Items[i] as ComposeTeamControl;
                    if (tc != null)
                    {
                        Invitecolleagueslist Invitecollegues = tc.DataContext as Invitecolleagueslist;
                        if (Invitecollegues.ID != string.Empty && Invitecollegues.InviteTypeID == ((int)ContactType.Linkedin).ToString() && Invitecollegues.InviteDomainType == ((int)ContactPresenceType.Invite).ToString())
                        {
                            GetSameDomainEmail = GetSameDomainEmail + " " + Invitecollegues.Name + ",";
                            IsGolbaldomain = true;
                        }
                        else
                        {
                            if (Invitecollegues.ID != string.Empty && Invitecollegues.InviteTypeID != ((int)ContactType.Linkedin).ToString())
                            {
                                if (IsSameDomainEmail(Invitecollegues.ID) == false)
                                {
                                    GetSameDomainEmail = GetSameDomainEmail + " " + Invitecollegues.ID + ",";
                                    IsGolbaldomain = true;
                                }
                            }
                        }
                    }
                }

                GetSameDomainEmail = GetSameDomainEmail.TrimEnd(',').Trim();

                if (IsGolbaldomain)
                {
                    string domain_email_name_again = MainFrameControl.CurrentSite.domain_email_name;
                    string messagestr = string.Empty;
                    // With no domain configured the {1} slot is blank and leaves "organization ."
                    // in the text, which the Replace collapses to "organization.".
                    if (domain_email_name_again == string.Empty)
                    {
                        messagestr = string.Format("Some email addresses ({0}) do not belong to your organization {1}. Are you sure you want to add them to your {2} network?", GetSameDomainEmail, domain_email_name_again, resBundle.GetString("CommonResourceBundle", "appTitle"));
                        messagestr = messagestr.Replace(" .", ".");
                    }
                    else
                    {
                        domain_email_name_again = "(" + domain_email_name_again + ")";

                        messagestr = string.Format("Some email addresses ({0}) do not belong to your organization {1}. Are you sure you want to add them to your {2} network?", GetSameDomainEmail, domain_email_name_again, resBundle.GetString("CommonResourceBundle", "appTitle"));
                    }
                    IsotherdomainAllowed = true;
                }
                else
                {
                    IsotherdomainAllowed = true;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("IsSameDomainorOther Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        public string GetTeamOrGroupIDs()
        {
            string IDs = string.Empty;
            LinkedinIDs_Other = string.Empty;
            LinkedinIDs = string.Empty;
            string recipientstr_ID = string.Empty;
            string recipientstr_ID_Other = string.Empty;
            string username = string.Empty;
            try
            {
                for (int i = 0; i < TeamWrapPanel.Items.Count; i++)
                {
                    ComposeTeamControl tc = TeamWrapPanel.Items[i] as ComposeTeamControl;
                    if (tc != null)
                    {
                        Invitecolleagueslist Invitecollegues = tc.DataContext as Invitecolleagueslist;

                        if (Invitecollegues.InviteTypeID == ((int)ContactType.Linkedin).ToString())
                        {
                            if (Invitecollegues.InviteDomainType == ((int)ContactPresenceType.SameGroup).ToString())
                            {
                                if (Invitecollegues.ID != string.Empty)
                                {
                                    recipientstr_ID = recipientstr_ID + string.Format("<recipient><person path='/people/{0}'/></recipient>", Invitecollegues.ID);
                                    // The greeting uses the first word of the first LinkedIn
                                    // recipient's name; any further recipient sets "Noname", which
                                    // is later cleared so the greeting carries no name. Example:
                                    // "Ann Lee" alone gives " Ann"; two recipients give an empty
                                    // name.
                                    if (username == string.Empty)
                                    {
                                        string[] strarr = Invitecollegues.Name.Split(' ');
                                        string uname = Invitecollegues.Name;
                                        if (strarr != null && strarr.Length > 0)
                                        {
                                            uname = strarr[0];
                                        }
                                        username = " " + uname;
                                    }
                                    else
                                    {
                                        username = "Noname";
                                    }
                                }
                                // continue keeps LinkedIn chips out of the returned address list.
                                continue;
                            }
                        }

                        if (Invitecollegues.InviteTypeID == ((int)ContactType.Linkedin).ToString())
                        {
                            if (Invitecollegues.InviteDomainType == ((int)ContactPresenceType.Invite).ToString())
                            {
                                if (Invitecollegues.ID != string.Empty)
                                {
                                    recipientstr_ID_Other = recipientstr_ID_Other + string.Format("<recipient><person path='/people/{0}'/></recipient>", Invitecollegues.ID);
                                }

                                if (username == string.Empty)
                                {
                                    string[] strarr = Invitecollegues.Name.Split(' ');
                                    string uname = Invitecollegues.Name;
                                    if (strarr != null && strarr.Length > 0)
                                    {
                                        uname = strarr[0];
                                    }
                                    username = " " + uname;
                                }
                                else
                                {
                                    username = "Noname";
                                }
                                continue;
                            }
                        }

                        if (Invitecollegues.ID != string.Empty)
                        {
                            // Each address after the first is prefixed with quote, comma, quote;
                            // the first gets only an opening quote.
                            if (IsSameDomainEmail(Invitecollegues.ID) || IsotherdomainAllowed)
                            {
                                if (IDs == string.Empty)
                                {
                                    IDs = "\"" + Invitecollegues.ID;
                                }
                                else
                                {
                                    IDs = IDs + "\",\"" + Invitecollegues.ID;
                                }
                            }
                        }
                    }
                }
                // Adds the closing quote of the last address.
                if (IDs != string.Empty) { IDs = IDs + "\""; }

                if (username == "Noname")
                {
                    username = string.Empty;
                }

                if (recipientstr_ID != string.Empty)
                {
                    string resultstr_link = MainFrameControl.CurrentSite.URL;
                    Uri currentsiteURI = null;
                    if (resultstr_link.StartsWith("http"))
                    {
                        currentsiteURI = new Uri(resultstr_link);
                    }
                    else
                    {
                        resultstr_link = "https://" + resultstr_link;
                        currentsiteURI = new Uri(resultstr_link);
                    }

                    string hosts = string.Empty;

                    if (currentsiteURI.Host != null)
                    {
                        hosts = currentsiteURI.Host;
                    }

                    //Normal message:
                    string title = string.Format("Join me on {0}", hosts);
                    // The body template is unescaped and passed through the helper's
                    // special-character conversion, then {0} receives the greeting name, {1} the
                    // download link and {2} the signed-in user's name.
                    string emailbody = SeldaTra.Helper.SetSpecialCharactersFromString(Uri.UnescapeDataString("Hello {0},\n I have signed up for Office Chat, a simple & secure messaging app for Co-workers.\n\nPlease join our company network and to have secure private and group conversations.\n\nOffice Chat is free and can be found on the Windows Desktop Store, Apple App Store or the Google Play Store.\n \nYou can also visit the following link to download and get started - {1} Thanks! \n {2} \n\n Sent from Office Chat"));

                    emailbody = string.Format(emailbody, username, "http://download.example", MainFrameControl.CurrentSite.UserName);

                    // The payload wraps recipients, subject and body in a mailbox-item element;
                    // the values are inserted as they are.
                    LinkedinIDs = string.Format("<?xml version='1.0' encoding='UTF-8'?><mailbox-item><recipients>{0}</recipients><subject>{1}</subject><body>{2}</body></mailbox-item>", recipientstr_ID, title, emailbody);
                }

                // Same payload built for the Invite-presence LinkedIn recipients.
                if (recipientstr_ID_Other != string.Empty)
                {
                    string resultstr_link = MainFrameControl.CurrentSite.URL;
                    Uri currentsiteURI = null;
                    if (resultstr_link.StartsWith("http"))
                    {
                        currentsiteURI = new Uri(resultstr_link);
                    }
                    else
                    {
                        resultstr_link = "https://" + resultstr_link;
                        currentsiteURI = new Uri(resultstr_link);
                    }

                    string hosts = string.Empty;

                    if (currentsiteURI.Host != null)
                    {
                        hosts = currentsiteURI.Host;
                    }

                    //Normal message:
                    string title = string.Format("Join me on {0}", hosts);

                    string emailbody = SeldaTra.Helper.SetSpecialCharactersFromString(Uri.UnescapeDataString("Hello {0},\n I have signed up for Office Chat, a simple & secure messaging app for Co-workers.\n\nPlease join our company network and to have secure private and group conversations.\n\nOffice Chat is free and can be found on the Windows Desktop Store, Apple App Store or the Google Play Store.\n \nYou can also visit the following link to download and get started - {1} Thanks! \n {2} \n\n Sent from Office Chat"));

                    emailbody = string.Format(emailbody, username, "http://download.example", MainFrameControl.CurrentSite.UserName);

                    LinkedinIDs_Other = string.Format("<?xml version='1.0' encoding='UTF-8'?><mailbox-item><recipients>{0}</recipients><subject>{1}</subject><body>{2}</body></mailbox-item>", recipientstr_ID_Other, title, emailbody);
                }
                return IDs;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetTeamOrGroupIDs Ex_" + ex.Message.ToString(), LoggingLevel.Error); ;
            }
            return IDs;
        }

        /// <summary>
        /// TeamWrapPanel always holds the search box as its last item, so more than one item means
        /// at least one chip.
        /// </summary>
        public bool IsInviteColleaguesEnable()
        {
            if (TeamWrapPanel.Items.Count > 1)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region "Check box event for Onemember"

        /// <summary>
        /// The checkbox Tag carries the colleague ID. A chip is added only if the contact is still
        /// in the suggestion pool, which is not the case when AddTeamControl ticked the box itself.
        /// The loop breaks right after AddTeamControl because that call removes the item from
        /// Invitecolllist, and continuing a foreach over a modified List throws.
        /// </summary>
        private void chkBoxsameoutlookItem_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkBoxGroup = sender as CheckBox;
            string str = chkBoxGroup.Tag as string;
            foreach (Invitecolleagueslist item in Invitecolllist)
            {
                if (item.ID == str)
                {
                    AddTeamControl(item);
                    FocusAutocompletebox();
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the matching chip; when RemoveTeamControl unticked the box itself, the chip is
        /// already gone and nothing happens.
        /// </summary>
        private void chkBoxsameoutlookItem_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chkBoxGroup = sender as CheckBox;
            string str = chkBoxGroup.Tag as string;
            ComposeTeamControl Teamcontrol = GetInviteCalligueControl(str);

            if (Teamcontrol != null)
            {
                RemoveTeamControl(Teamcontrol);
                FocusAutocompletebox();
            }
        }

        /// <summary>
        /// Linear search of the chips by item ID; null when none matches, including for rows with
        /// no chip.
        /// </summary>
        public ComposeTeamControl GetInviteCalligueControl(string chatColleagueID)
        {
            for (int i = 0; i < TeamWrapPanel.Items.Count; i++)
            {
                ComposeTeamControl tc = TeamWrapPanel.Items[i] as ComposeTeamControl;
                if (tc != null)
                {
                    Invitecolleagueslist Invitecollegues = tc.DataContext as Invitecolleagueslist;
                    if (Invitecollegues.ID == chatColleagueID)
                    {
                        return tc;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Lets a click anywhere on a SameGroup or Invite row toggle its checkbox, which in turn
        /// adds or removes the chip. Rows of other presence types are not toggled. Selection is
        /// reset to -1 afterwards so the same row can be clicked again; the SelectionChanged raised
        /// by that reset has no selected row and only resets again.
        /// </summary>
        private void colleagueoutlokListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBox selectiontab = GetSelectedTabListView();
                if (selectiontab != null)
                {
                    DataRowView drv = selectiontab.SelectedItem as DataRowView;
                    if (drv != null)
                    {
                        DataRow dr = drv.Row;
                        if (dr != null)
                        {
                            if (dr["chatPresenceType"].ToString() == ((int)ContactPresenceType.SameGroup).ToString() || dr["chatPresenceType"].ToString() == ((int)ContactPresenceType.Invite).ToString())
                            {
                                ListBoxItem _lvi = (ListBoxItem)selectiontab.ItemContainerGenerator.ContainerFromItem(drv);
                                ContentPresenter _cp = FindVisualChild<ContentPresenter>(_lvi);
                                DataTemplate _dt = _cp.ContentTemplate;
                                CheckBox _cb = (CheckBox)_dt.FindName("chkBoxsameoutlookItem", _cp);
                                if (_cb.IsChecked.Value)
                                {
                                    _cb.IsChecked = false;
                                }
                                else
                                {
                                    _cb.IsChecked = true;
                                }
                            }
                        }
                    }

                    selectiontab.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("colleagueoutlokListView_SelectionChanged Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }


        #endregion

        #region "Chkselectall event for outlook"

        /// <summary>
        /// Select-all: ticks the checkbox of every SameGroup row in the tab on screen that has a
        /// generated container; rows without one are skipped. Each tick adds a chip through the
        /// Checked handler.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ListBox selectiontab = GetSelectedTabListView();

            if (selectiontab != null)
            {
                foreach (DataRowView drv in selectiontab.Items)
                {
                    DataRow dr = drv.Row;
                    if (dr != null)
                    {
                        if (dr["chatPresenceType"].ToString() == ((int)ContactPresenceType.SameGroup).ToString())
                        {
                            ListBoxItem _lvi = (ListBoxItem)selectiontab.ItemContainerGenerator.ContainerFromItem(drv);

                            if (_lvi != null)
                            {
                                ContentPresenter _cp = FindVisualChild<ContentPresenter>(_lvi);
                                DataTemplate _dt = _cp.ContentTemplate;
                                CheckBox _cb = (CheckBox)_dt.FindName("chkBoxsameoutlookItem", _cp);
                                _cb.IsChecked = true;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region "Team Button"

        /// <summary>
        /// Hover handlers swap the text colour of the action buttons, black on enter and white on
        /// leave.
        /// </summary>
        private void btnSendMessage_MouseEnter(object sender, MouseEventArgs e)
        {
            btnShareMessage.Foreground = Brushes.Black;
        }

        private void btnSendMessage_MouseLeave(object sender, MouseEventArgs e)
        {
            btnShareMessage.Foreground = Brushes.White;
        }

        private void btnGoogle_MouseLeave(object sender, MouseEventArgs e)
        {
            btnGoogleTextBlock.Foreground = Brushes.White;
        }

        private void btnGoogle_MouseEnter(object sender, MouseEventArgs e)
        {
            btnGoogleTextBlock.Foreground = Brushes.Black;
        }

        private void btnLinkedin_MouseEnter(object sender, MouseEventArgs e)
        {
            btnLinkedinTextBlock.Foreground = Brushes.Black;
        }

        private void btnLinkedin_MouseLeave(object sender, MouseEventArgs e)
        {
            btnLinkedinTextBlock.Foreground = Brushes.White;
        }

        private void Outlook_MouseEnter(object sender, MouseEventArgs e)
        {
            btnOutlookTextBlock.Foreground = Brushes.Black;
        }

        private void Outlook_MouseLeave(object sender, MouseEventArgs e)
        {
            btnOutlookTextBlock.Foreground = Brushes.White;
        }

        #endregion "Team Button"

        #region "AutocompleteBox event"
        /// <summary>
        /// Clears the grey placeholder on focus and selects the last panel item, the search box, so
        /// arrow and delete keys start from there.
        /// </summary>
        private void TeamSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            if (TeamSearch.Text == "Type name or email")
            {
                TeamSearch.Text = "";
                TeamSearch.Foreground = Brushes.Black;
            }
            TeamWrapPanel.SelectedIndex = TeamWrapPanel.Items.Count - 1;
        }

        /// <summary>
        /// Leaving the box commits whatever addresses were typed, then restores the placeholder if
        /// no chips remain.
        /// </summary>
        private void TeamSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            CreateControl();
            SetDefaultTextAutoComplete();
        }

        /// <summary>
        /// The placeholder is not restored while the drop-down is open with nothing selected, and
        /// only when the search box is the sole item in the panel.
        /// </summary>
        public void SetDefaultTextAutoComplete()
        {
            if (!(TeamSearch.IsDropDownOpen == true && TeamSearch.SelectedItem == null))
            {
                if (TeamWrapPanel.Items.Count == 1)
                {
                    TeamSearch.Text = "Type name or email";
                    TeamSearch.Foreground = Brushes.Gray;
                }
            }
        }

        #endregion "AutocompleteBox event"

        #region TeamwrapTextbox event

        /// <summary>
        /// Keyboard editing of the chip row, with the search box as its last item. Delete removes
        /// the selected chip and selects the item that takes its place, or focuses the box.
        /// Backspace on a chip removes it and moves to the previous one; Backspace in an empty box
        /// removes the chip just before the box. Left and Right move between chips and the box.
        /// </summary>
        private void TeamWrapPanel_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                ComposeTeamControl selectedItem = TeamWrapPanel.SelectedItem as ComposeTeamControl;
                if (selectedItem != null)
                {
                    int index = TeamWrapPanel.SelectedIndex;
                    RemoveTeamControl(selectedItem);
                    // After removal the next item shifts into the same index; if that is the
                    // search box, the box gets focus instead.
                    ComposeTeamControl sselectedItem = TeamWrapPanel.Items[index] as ComposeTeamControl;
                    if (sselectedItem != null)
                    {
                        TeamWrapPanel.SelectedIndex = index;
                    }
                    else
                    {
                        FocusAutocompletebox();
                    }
                }
            }
            if (e.Key == Key.Back)
            {
                ComposeTeamControl selectedItem = TeamWrapPanel.SelectedItem as ComposeTeamControl;
                if (selectedItem != null)
                {
                    int index = TeamWrapPanel.SelectedIndex;
                    RemoveTeamControl(selectedItem);
                    if (index == 0)
                    {
                        FocusAutocompletebox();
                    }
                    else
                    {
                        TeamWrapPanel.SelectedIndex = index - 1;
                        ComposeTeamControl prev_selectedItem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem tlb = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(prev_selectedItem) as ListBoxItem;
                        Keyboard.Focus(tlb);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(TeamSearch.Text))
                    {
                        // Example: chips A and B with the box selected at index 2 and no text;
                        // index 1 is B, which is removed.
                        int index = TeamWrapPanel.SelectedIndex - 1;
                        if (index > -1)
                        {
                            ComposeTeamControl prev_selectedItem = TeamWrapPanel.Items[index] as ComposeTeamControl;
                            RemoveTeamControl(prev_selectedItem);
                        }
                    }
                }
            }
            else if (e.Key == Key.Left)
            {
                if (TeamWrapPanel.SelectedIndex == (TeamWrapPanel.Items.Count - 1))
                {
                    // From the box, Left moves to the last chip only when nothing is typed, so
                    // Left still moves the caret within typed text.
                    if (string.IsNullOrEmpty(TeamSearch.SearchText) && TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex != -1)
                    {
                        ComposeTeamControl selectedItem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex - 1] as ComposeTeamControl;
                        if (selectedItem != null)
                        {
                            TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex - 1;
                            ListBoxItem sdf = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListBoxItem;
                            Keyboard.Focus(sdf);
                            e.Handled = true;
                        }
                    }
                }               
                else if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex > 0)
                {
                    ComposeTeamControl selectedItem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex - 1] as ComposeTeamControl;
                    if (selectedItem != null)
                    {
                        TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex - 1;
                        ComposeTeamControl prev_selectedItem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem tlb = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(prev_selectedItem) as ListBoxItem;
                        Keyboard.Focus(tlb);
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == Key.Right)
            {
                // Right from the last chip, at index Count-2, returns focus to the search box.
                if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex == (TeamWrapPanel.Items.Count - 2))
                {
                    FocusAutocompletebox();
                    e.Handled = true;
                }
                else if (TeamWrapPanel.Items.Count > 1 && (TeamWrapPanel.SelectedIndex > -1 && TeamWrapPanel.SelectedIndex != (TeamWrapPanel.Items.Count - 1)))
                {
                    ComposeTeamControl selectedItem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex + 1] as ComposeTeamControl;
                    if (selectedItem != null)
                    {
                        TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex + 1;
                        ComposeTeamControl next_selectedItem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem tlb = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(next_selectedItem) as ListBoxItem;
                        Keyboard.Focus(tlb);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// When focus lands on the ListBoxItem that wraps the autocomplete box, it is sent on to
        /// the box's inner TextBox so typing goes straight into the search field.
        /// </summary>
        private void TeamWrapPanel_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            IInputElement source = e.NewFocus;
            if (source != null)
            {
                ListBoxItem lbxitem = source as ListBoxItem;
                if (lbxitem != null)
                {
                    AutoCompleteBox autocompletebox = lbxitem.Content as AutoCompleteBox;
                    if (autocompletebox != null)
                    {
                        FocusAutocompletebox();
                        e.Handled = true;
                    }
                }
            }
        }

        private void TeamWrapPanel_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            FocusAutocompletebox();
        }

        /// <summary>
        /// Focuses the template part named "Text"; nothing happens before the template is applied.
        /// </summary>
        public void FocusAutocompletebox()
        {
            TextBox textbox = TeamSearch.Template.FindName("Text", TeamSearch) as TextBox;
            if (textbox != null)
            {
                textbox.Focus();
            }
        }

        #endregion TeamwrapTextbox event

        #region Un-Init/Close

        /// <summary>
        /// The finalizer calls Dispose, which only queues cleanup on the dispatcher.
        /// </summary>
        ~InviteColleagues()
        {
            Dispose();
        }

        /// <summary>
        /// Queues cleanup on the UI thread: detaches the Outlook timer and the
        /// CustomChatTeamCompleted subscription so the list control no longer references this
        /// window, empties and drops the suggestion pool, unbinds the three lists, clears the
        /// tables, and unhooks each chip's close handler before the panel is cleared.
        /// </summary>
        public void Dispose()
        {
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                try
                {
                    if (OutlookSuccessFailedTimer != null)
                    {
                        OutlookSuccessFailedTimer.Tick -= OutlookSuccessFailedTimer_Tick;
                        OutlookSuccessFailedTimer = null;
                    }

                    MainFrameControl.chatColleaguesListControl.CustomChatTeamCompleted -= chatColleaguesListControl_CustomChatTeamCompleted;

                    if (Invitecolllist != null)
                    {
                        Invitecolllist.Clear();
                        Invitecolllist = null;
                    }

                    if (colleagueLinkedinListView != null)
                    {
                        colleagueLinkedinListView.DataContext = null;
                    }
                    if (colleagueGoogleListView != null)
                    {
                        colleagueGoogleListView.DataContext = null;
                    }
                    if (colleagueoutlokListView != null)
                    {
                        colleagueoutlokListView.DataContext = null;
                    }

                    Outlookcontacts = null;
                    Googlecontacts = null;
                    Linkedincontacts = null;

                    TeamSearch.ItemsSource = null;
                    foreach (var item in TeamWrapPanel.Items)
                    {
                        if (item is ComposeTeamControl)
                        {
                            ComposeTeamControl temp = item as ComposeTeamControl;
                            temp.imgCloseGrid.MouseLeftButtonUp -= imgCloseGrid_MouseLeftButtonUp;
                        }
                    }

                    if (TeamWrapPanel.Items != null && TeamWrapPanel.Items.Count > 0)
                    {
                        TeamWrapPanel.Items.Clear();
                    }
                    TeamWrapPanel.ItemsSource = null;
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("InviteColleagues Dispose() Ex::" + ex.Message.ToString(), LoggingLevel.Error);
                }
            }));           
        }

        #endregion

        /// <summary>
        /// Colours the four action buttons with the bundle's DefaultMSForegroundColor; called from
        /// the constructor after InitializeComponent.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            btnShareMessage.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            btnGoogle.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            btnLinkedin.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            btnOutlook.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        /// <summary>
        /// Google counterpart of RefreshOutlookContatcts: new rows, matched on chatEmailID, are
        /// merged into the full table and the bound page. With nothing to merge it shows "No
        /// Contacts Found.." when the list control reports IsGoogleContactsZero as "Zero" and a
        /// failure text otherwise, and only when GoogleSuccessFailedTimer is set.
        /// </summary>
        public void RefreshGoogleContatcts()
        {
            try
            {
                DataTable Googlecontacts_refresh = GetContacts(Googlequery, MainFrameControl.chatColleaguesListControl.GoogleContatctTable);
                if (Googlecontacts_refresh != null && Googlecontacts != null)
                {
                    DataTable ListboxDataTable = null;
                    DataTable returnDataTable = Googlecontacts_refresh.Clone();                    
                    ListboxDataTable = null;

                    this.Dispatcher.Invoke(delegate ()
                    {
                        CollapsedRefreshAlert(gridGoogleRefreshMessage, txtMessageinvite_Google, "");

                        if (colleagueGoogleListView != null && colleagueGoogleListView.DataContext != null)
                        {
                            ListboxDataTable = colleagueGoogleListView.DataContext as DataTable;
                        }
                    });

                    for (int i = 0; i < Googlecontacts_refresh.Rows.Count; i++)
                    {
                        DisplayPlaceHolder(Googlecontacts_refresh.Rows[i]);
                        if (Googlecontacts_refresh.Rows[i]["chatEmailID"] != null && Googlecontacts_refresh.Rows[i]["chatEmailID"].ToString().ToLower() != MainFrameControl.CurrentSite.UserID.ToLower())
                        {
                            string NewEmailIDforGoogle = Googlecontacts_refresh.Rows[i]["chatEmailID"].ToString();
                            DataRow[] rowsGoogle = Googlecontacts.Select("chatEmailID = '" + NewEmailIDforGoogle + "'");
                            if (rowsGoogle.Length == 0)
                            {
                                returnDataTable.Rows.Add(Googlecontacts_refresh.Rows[i].ItemArray);

                                DataRow newrow1 = Googlecontacts.NewRow();
                                newrow1.ItemArray = Googlecontacts_refresh.Rows[i].ItemArray;
                                // SameGroup rows go to index 1 under the group's first row, as in
                                // the Outlook merge.
                                if (Googlecontacts_refresh.Rows[i]["chatPresenceType"].ToString() == ((int)ContactPresenceType.SameGroup).ToString())
                                {
                                    DataRow[] searchResults = Googlecontacts.Select("chatPresenceType = '" + (int)ContactPresenceType.AllInvite + "'");

                                    if (searchResults.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(Googlecontacts, MainFrameControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                    }

                                    Googlecontacts.Rows.InsertAt(newrow1, 1);

                                    this.Dispatcher.Invoke(new MainFrame.UpdaterDelegateNew(delegate ()
                                    {
                                        if (ListboxDataTable != null)
                                        {
                                            DataRow newrow2 = ListboxDataTable.NewRow();
                                            newrow2.ItemArray = Googlecontacts_refresh.Rows[i].ItemArray;
                                            DataRow[] searchResults1 = ListboxDataTable.Select("chatPresenceType = '" + (int)ContactPresenceType.AllInvite + "'");
                                            if (searchResults1.Length == 0)
                                            {
                                                MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(ListboxDataTable, MainFrameControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                            }

                                            ListboxDataTable.Rows.InsertAt(newrow2, 1);
                                        }
                                    }));
                                }
                                else
                                {
                                    // Same rule as for Outlook: the page receives an appended row
                                    // only when it already holds the whole table, compared before
                                    // the full-table add.
                                    if (Googlecontacts.Rows.Count == ListboxDataTable.Rows.Count)
                                    {
                                        DataRow[] searchResults1 = ListboxDataTable.Select("chatPresenceType = '" + (int)ContactPresenceType.Other + "'");

                                        if (searchResults1.Length == 0)
                                        {
                                            MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(ListboxDataTable);
                                        }
                                        ListboxDataTable.Rows.Add(Googlecontacts_refresh.Rows[i].ItemArray);
                                    }

                                    DataRow[] searchResults = Googlecontacts.Select("chatPresenceType = '" + (int)ContactPresenceType.Other + "'");
                                    if (searchResults.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(Googlecontacts);
                                    }

                                    Googlecontacts.Rows.Add(newrow1);
                                }
                            }
                        }
                    }

                    if (returnDataTable != null && returnDataTable.Rows.Count > 0)
                    {
                        SetAutocompletebox(returnDataTable);
                    }

                    this.Dispatcher.BeginInvoke(new MainFrame.UpdaterDelegateNew(delegate ()
                    {
                        if (colleagueGoogleListView != null && colleagueGoogleListView.Items != null)
                        {
                            colleagueGoogleListView.Items.Refresh();
                        }
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdaterDelegateNew(delegate ()
                    {
                        if (GoogleSuccessFailedTimer != null)
                        {
                            if (MainFrameControl.chatColleaguesListControl.IsGoogleContactsZero == "Zero")
                            {
                                GoogleSuccessFailedTimer.Start();
                                VisibleRefreshAlert(gridGoogleRefreshMessage, txtMessageinvite_Google, "No Contacts Found..");
                            }
                            else
                            {
                                GoogleSuccessFailedTimer.Start();
                                VisibleRefreshAlert(gridGoogleRefreshMessage, txtMessageinvite_Google, "Refresh Failed..Please Try again..");
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkeidnDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// LinkedIn counterpart of the merge: rows are matched on chatColleagueID rather than
        /// email, and the group header comes from GetLinkedinSameGroupDomainNameHeader. With
        /// nothing to merge it picks its message from IsGoogleContactsZero and needs
        /// LinkedinSuccessFailedTimer to be set.
        /// </summary>
        public void RefreshLinkedinContatcts()
        {
            try
            {
                DataTable Linkedincontacts_refresh = GetContacts(Linkedinquery, MainFrameControl.chatColleaguesListControl.LinkedinContatctTable);
                if (Linkedincontacts_refresh != null && Linkedincontacts != null)
                {

                    DataTable ListboxDataTable = null;
                    DataTable returnDataTable = Linkedincontacts_refresh.Clone();                    
                    ListboxDataTable = null;

                    this.Dispatcher.Invoke(delegate ()
                    {
                        CollapsedRefreshAlert(gridLinkedinRefreshMessage, txtMessageinvite_Linkedin, "");

                        if (colleagueLinkedinListView != null && colleagueLinkedinListView.DataContext != null)
                        {
                            ListboxDataTable = colleagueLinkedinListView.DataContext as DataTable;
                        }
                    });

                    for (int i = 0; i < Linkedincontacts_refresh.Rows.Count; i++)
                    {
                        DisplayPlaceHolder(Linkedincontacts_refresh.Rows[i]);
                        // The user's own entry is skipped by comparing chatColleagueID with
                        // UserID, both lowercased.
                        if (Linkedincontacts_refresh.Rows[i]["chatColleagueID"] != null && Linkedincontacts_refresh.Rows[i]["chatColleagueID"].ToString().ToLower() != MainFrameControl.CurrentSite.UserID.ToLower())
                        {
                            string NewEmailID = Linkedincontacts_refresh.Rows[i]["chatColleagueID"].ToString();
                            DataRow[] rowsGoogle = Linkedincontacts.Select("chatColleagueID = '" + NewEmailID + "'");
                            if (rowsGoogle.Length == 0)
                            {
                                returnDataTable.Rows.Add(Linkedincontacts_refresh.Rows[i].ItemArray);

                                DataRow newrow1 = Linkedincontacts.NewRow();
                                newrow1.ItemArray = Linkedincontacts_refresh.Rows[i].ItemArray;
                                if (Linkedincontacts_refresh.Rows[i]["chatPresenceType"].ToString() == ((int)ContactPresenceType.SameGroup).ToString())
                                {
                                    DataRow[] searchResults = Linkedincontacts.Select("chatPresenceType = '" + (int)ContactPresenceType.AllInvite + "'");

                                    if (searchResults.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(Linkedincontacts, MainFrameControl.chatColleaguesListControl.GetLinkedinSameGroupDomainNameHeader());
                                    }


                                    Linkedincontacts.Rows.InsertAt(newrow1, 1);

                                    this.Dispatcher.Invoke(new MainFrame.UpdaterDelegateNew(delegate ()
                                    {
                                        if (ListboxDataTable != null)
                                        {
                                            DataRow newrow2 = ListboxDataTable.NewRow();
                                            newrow2.ItemArray = Linkedincontacts_refresh.Rows[i].ItemArray;
                                            DataRow[] searchResults1 = ListboxDataTable.Select("chatPresenceType = '" + (int)ContactPresenceType.AllInvite + "'");
                                            if (searchResults1.Length == 0)
                                            {
                                                MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(ListboxDataTable, MainFrameControl.chatColleaguesListControl.GetLinkedinSameGroupDomainNameHeader());
                                            }

                                            ListboxDataTable.Rows.InsertAt(newrow2, 1);
                                        }
                                    }));
                                }
                                else
                                {
                                    if (Linkedincontacts.Rows.Count == ListboxDataTable.Rows.Count)
                                    {
                                        DataRow[] searchResults1 = ListboxDataTable.Select("chatPresenceType = '" + (int)ContactPresenceType.Other + "'");

                                        if (searchResults1.Length == 0)
                                        {
                                            MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(ListboxDataTable);
                                        }
                                        ListboxDataTable.Rows.Add(Linkedincontacts_refresh.Rows[i].ItemArray);
                                    }

                                    DataRow[] searchResults = Linkedincontacts.Select("chatPresenceType = '" + (int)ContactPresenceType.Other + "'");
                                    if (searchResults.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(Linkedincontacts);
                                    }

                                    Linkedincontacts.Rows.Add(newrow1);
                                }
                            }
                        }
                    }

                    if (returnDataTable != null && returnDataTable.Rows.Count > 0)
                    {
                        SetAutocompletebox(returnDataTable);
                    }

                    this.Dispatcher.BeginInvoke(new MainFrame.UpdaterDelegateNew(delegate ()
                    {
                        if (colleagueLinkedinListView != null && colleagueLinkedinListView.Items != null)
                        {
                            colleagueLinkedinListView.Items.Refresh();
                        }
                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(new MainFrame.UpdaterDelegateNew(delegate ()
                    {
                        if (LinkedinSuccessFailedTimer != null)
                        {
                            if (MainFrameControl.chatColleaguesListControl.IsGoogleContactsZero == "Zero")
                            {
                                LinkedinSuccessFailedTimer.Start();
                                VisibleRefreshAlert(gridLinkedinRefreshMessage, txtMessageinvite_Linkedin, "No Contacts Found..");
                            }
                            else
                            {
                                LinkedinSuccessFailedTimer.Start();
                                VisibleRefreshAlert(gridLinkedinRefreshMessage, txtMessageinvite_Linkedin, "Refresh Failed..Please Try again..");
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkedinContatcts Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Words the title and the Outlook description with the site's plural profile label, or
        /// "Colleagues" when no site or label is set; the label is lowercased inside the sentence.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string key_plural = string.Empty;
            if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_plural))
            {
                key_plural = "Colleagues";
            }
            else
            {
                key_plural = MainFrameControl.CurrentSite.profile_label_plural;
            }
            Title = string.Format("Invite {0}", key_plural);
            lblOutlook.Text = "FenroDor's one-click connection with Outlook allows you to ";
            lblOutlook_second.Text = string.Format("invite your {0} who are your Outlook connections to a ", key_plural.ToLower());
            lblOutlook_third.Text = "conversation without leaving FenroDor";
        }
    }
}
