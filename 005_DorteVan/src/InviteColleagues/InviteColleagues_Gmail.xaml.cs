/*
 * Shows the user's Google-sourced contacts in two lists and sends invitations to the checked ones:
 * contacts whose email host matches the current site's email host, and all others. If
 * IsGoogleLogin reports a login, the constructor starts a background refresh. That refresh asks
 * the colleague list control to fetch Google contacts, filters the control's Google table with
 * GetContacts, merges new rows into Googlecontacts and rebinds both lists on the dispatcher. The
 * CustomChatTeamCompleted handler builds the lists the first time, while Googlecontacts is still
 * null. GetContacts_MyDomain fills the shared field tableAllOtherContact as a side effect, so it
 * must run before ShowMyContactOther. Sending collects checked rows as quoted IDs, posts them on a
 * background thread and finishes in the connector's response event.
 */
using System;
using System.Windows;
using System.Net.Mail;
using System.Windows.Controls;
using System.Windows.Input;
using SeldaTra;
using System.Threading;
using System.Data;

namespace DorteVan.InviteColleagues
{
    /// <summary>
    /// Interaction logic for InviteColleagues_Gmail.xaml
    /// </summary>
    public partial class InviteColleagues_Gmail : Window
    {
        /// <summary>
        /// Parent invite window; every access to the site, the Google token and the colleague list
        /// control goes through its MainControl.
        /// </summary>
        InviteColleagues_Email inviteColleagues_Email = null;
        DataTable Outlookcontacts;
        /// <summary>
        /// Stops RefreshContatcs from starting a second fetch while one is running; it is set
        /// before the fetch and cleared after the merge.
        /// </summary>
        bool ISGoogleRefreshflag = false;
        /// <summary>
        /// Filtered Google contact table built from the colleague list control. It stays null until
        /// the first build, and while it is null RefreshGoogleContatcts and
        /// RefreshGoogleDownloadImages do nothing.
        /// </summary>
        public DataTable Googlecontacts;
        public DataTable Linkedincontacts;
        /// <summary>
        /// Extra filter clause that GetContacts appends directly after the closing quote of its
        /// presence-type filter, keeping only rows whose chatType is the Google account type.
        /// </summary>
        String Googlequery = "AND chatType='" + (Int32)SeldaTra.AccountType.GoogleAccount + "'";
        public Int32 offsetValue = 1;
        /// <summary>
        /// Page size for both lists: each list binds at most this many rows from the start of its
        /// table. With 45 contacts, rows 0 to 29 are shown.
        /// </summary>
        private Int32 Fetchcount = 30;
        /// <summary>
        /// Set back to false by GetNRowsFromDataTable on each of its returns.
        /// </summary>
        private bool isInScrollBarFetchingList = false;
        /// <summary>
        /// Rows whose email host differs from the current site's host, written by
        /// GetContacts_MyDomain and read by ShowMyContactOther.
        /// </summary>
        DataTable tableAllOtherContact = null;
        /// <summary>
        /// Holds the invitation response text, or a message with "#error" appended when the send
        /// fails.
        /// </summary>
        private string lstrInviteUserJSON = string.Empty;
        public InviteColleagues_Gmail(InviteColleagues_Email inviteColleagues_Email)
        {
            InitializeComponent();
            this.inviteColleagues_Email = inviteColleagues_Email;
            lblGoogle.Text = "Office Chat one-click connection with Google allows you to ";
            lblGoogle_third.Text = "conversation without leaving Office Chat";
            // Without a login, the Google button is shown for sign-in. With a login, the progress
            // bar is shown and the contacts are loaded on a background thread.
            if (IsGoogleLogin() == false)
            {
                Google.Visibility = System.Windows.Visibility.Visible;
                Progressbar.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                Progressbar.Visibility = System.Windows.Visibility.Visible;
                ShowContacts();
            }

            // Subscribes only when the colleague list control exists, so the first build through
            // the event can happen only then.
            if (this.inviteColleagues_Email.MainControl.chatColleaguesListControl != null)
            {
                this.inviteColleagues_Email.MainControl.chatColleaguesListControl.CustomChatTeamCompleted += this.chatColleaguesListControl_CustomChatTeamCompleted;
            }

            SeldaTra.GoogleAnalyticsLogger.LogScreen(GetType().Name);
        }

        /// <summary>
        /// Runs on whichever thread raises the event. It builds Googlecontacts only while it is
        /// still null, so it never replaces a table that a refresh has already extended.
        /// </summary>
        void chatColleaguesListControl_CustomChatTeamCompleted(object sender, EventArgs e)
        {
            try
            {
                if (Googlecontacts == null)
                {
                    // Reads the control's Google table on the raising thread; GetContacts returns
                    // null when that table is null or no row matches.
                    Googlecontacts = GetContacts(Googlequery, this.inviteColleagues_Email.MainControl.chatColleaguesListControl.GoogleContatctTable);
                    if (Googlecontacts != null)
                    {
                        // Invoke blocks the raising thread until the list rebuild has run on the
                        // UI thread at Background priority.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Must come before ShowMyContactOther, because it fills
                            // tableAllOtherContact, which the next line reads.
                            DataTable tableMyDomain = GetContacts_MyDomain(Googlecontacts);
                            ShowMyContactDomain(tableMyDomain);
                            ShowMyContactOther(tableAllOtherContact);
                            Google.Visibility = Visibility.Collapsed;
                            brdContact.Visibility = System.Windows.Visibility.Visible;
                        }), System.Windows.Threading.DispatcherPriority.Background);

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chatColleaguesListControl_CustomChatTeamCompleted" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// A null or empty table hides the others section. Otherwise it binds a fresh table holding
        /// the first Fetchcount rows and shows the footer.
        /// </summary>
        private void ShowMyContactOther(DataTable tableAllOtherContact)
        {
            try
            {
                if (tableAllOtherContact == null || tableAllOtherContact.Rows.Count == 0)
                {
                    gridOtherEmails.Visibility = Visibility.Collapsed;
                    colleagueGoogleListView_All.Visibility = Visibility.Collapsed;
                }
                else
                {
                    gridOtherEmails.Visibility = Visibility.Visible;
                    colleagueGoogleListView_All.Visibility = Visibility.Visible;
                    colleagueGoogleListView_All.DataContext = null;

                    // Passing null as the list-box table makes GetNRowsFromDataTable build a new
                    // table rather than append to an existing one.
                    colleagueGoogleListView_All.DataContext = GetNRowsFromDataTable(tableAllOtherContact, null, 0, Fetchcount, colleagueGoogleListView_All);
                    gridFooter.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chatColleaguesListControl_CustomChatTeamCompleted" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// A null or empty table hides the company section and lets the others list grow to 500
        /// pixels with no top margin, so it fills the freed space. Otherwise it binds the first
        /// Fetchcount company rows.
        /// </summary>
        private void ShowMyContactDomain(DataTable tableMyDomain)
        {
            try
            {
                if (tableMyDomain == null || tableMyDomain.Rows.Count == 0)
                {
                    gridMycompanyEmails.Visibility = Visibility.Collapsed;
                    colleagueGoogleListView_Company.Visibility = Visibility.Collapsed;
                    colleagueGoogleListView_All.MaxHeight = 500;
                    gridOtherEmails.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    gridMycompanyEmails.Visibility = Visibility.Visible;
                    colleagueGoogleListView_Company.Visibility = Visibility.Visible;

                    colleagueGoogleListView_Company.DataContext = null;

                    colleagueGoogleListView_Company.DataContext = GetNRowsFromDataTable(tableMyDomain, null, 0, Fetchcount, colleagueGoogleListView_Company);
                    gridFooter.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email ShowMyContactDomain" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        /// <summary>
        /// Splits Googlecontacts by comparing each row's chatcolleagueid host with the host of the
        /// current site's email ID, case-insensitively. It returns the matching rows and leaves the
        /// rest in tableAllOtherContact. If Googlecontacts is null, Clone throws and the method
        /// returns null without changing tableAllOtherContact. If the site's email does not parse,
        /// it returns the empty clone.
        /// </summary>
        private DataTable GetContacts_MyDomain(DataTable Googlecontacts)
        {
            DataTable tableMyDomain = null;
            try
            {
                // Clone copies only the schema, so both output tables start empty with the same
                // columns as the source.
                tableMyDomain = Googlecontacts.Clone();
                tableAllOtherContact = Googlecontacts.Clone();
                String strEMID = this.inviteColleagues_Email.MainControl.CurrentSite.EmailID;
                MailAddress Mailobj = new MailAddress(strEMID);
                String Host = Mailobj.Host;
                string[] Mailar = Host.Split('.');
                System.Globalization.CultureInfo MyCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Globalization.TextInfo txtInfoProps = MyCultureInfo.TextInfo;
                // Header text is the first label of the host in title case under the current
                // culture; for example, "example.com" gives "Example Contacts".
                txtNamdMyCompanyContacts.Text = txtInfoProps.ToTitleCase(Mailar[0]) + " Contacts";
                DataRow[] foundRows;
                foundRows = Googlecontacts.Select();
                String gggg; MailAddress Mailobj2;
                String Host2;
                foreach (var rr in foundRows)
                {
                    // A chatcolleagueid that MailAddress cannot parse throws here, and the empty
                    // catch leaves that row out of both tables.
                    try
                    {
                        gggg = rr["chatcolleagueid"].ToString();
                        Mailobj2 = new MailAddress(gggg);
                        Host2 = Mailobj2.Host;
                        if (Host2.ToUpper().Equals(Host.ToUpper()))
                        {
                            tableMyDomain.ImportRow(rr);

                        }
                        else
                        {
                            tableAllOtherContact.ImportRow(rr);
                        }

                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email GetContacts_MyDomain" + ex.Message, LoggingLevel.ERROR, null, true);
            }
            return tableMyDomain;
        }
        /// <summary>
        /// Copies rows from startRow up to, but not including, EndRow of MainDataTable. It copies
        /// either into a new schema clone (when ListboxDataTable is null) or by appending to
        /// ListboxDataTable, and returns whichever table was filled. Any exception, including a
        /// null MainDataTable, is logged and null is returned.
        /// </summary>
        public DataTable GetNRowsFromDataTable(DataTable MainDataTable, DataTable ListboxDataTable, Int32 startRow, Int32 EndRow, ListBox TabListbox)
        {
            try
            {
                // Clamps the end to the row count and marks the list box's Tag once all rows are
                // loaded. For 12 rows and EndRow 30, the end becomes 12, the Tag is set and rows 0
                // to 11 are copied; for 45 rows, the Tag stays unset and rows 0 to 29 are copied.
                if (EndRow >= MainDataTable.Rows.Count)
                {
                    EndRow = MainDataTable.Rows.Count;
                    TabListbox.Tag = "Succses";
                }
                DataTable NRowsTable;
                if (ListboxDataTable == null)
                {
                    NRowsTable = MainDataTable.Clone();

                    if (NRowsTable != null)
                    {
                        for (int i = startRow; i < EndRow; i++)
                        {
                            NRowsTable.ImportRow(MainDataTable.Rows[i]);
                        }

                    }
                    isInScrollBarFetchingList = false;
                    return NRowsTable;
                }
                else
                {
                    for (int i = startRow; i < EndRow; i++)
                    {
                        ListboxDataTable.ImportRow(MainDataTable.Rows[i]);
                    }
                    isInScrollBarFetchingList = false;
                    return ListboxDataTable;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetNRowsFromDataTable Ex_" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
            isInScrollBarFetchingList = false;
            return null;
        }
        /// <summary>
        /// Builds one table from the master contact table in a fixed order: the Outlook-online
        /// heading rows, the Outlook-online contacts matching Query sorted by screen name, then,
        /// when the site's isInviteSetting is on, the mobile heading rows and the matching mobile
        /// contacts sorted the same way. Returns null when the master table is null, nothing is
        /// collected or an exception escapes.
        /// </summary>
        public DataTable GetContacts(string Query, DataTable ContactMasterDataTable)
        {
            try
            {
                Helper.WriteToLogFile("GetContacts ---1::" + Query, LoggingLevel.INFO);
                if (ContactMasterDataTable != null)
                {
                    DataTable GroupOnlineOutlookcontacts = null, GroupOfflineOutlookcontacts = null,
                    ContactTableMobileOnline = null, ContactTableMobileOffline = null;
                    DataRow[] foundRows;
                    // Query is appended with no separator, so it must begin with a boolean
                    // operator; Googlequery starts with "AND".
                    foundRows = ContactMasterDataTable.Select("chatPresenceType='" + (Int32)MangoControls.PresenceType.OutlookOnlineContact + "'" + Query);
                    Helper.WriteToLogFile("GetContacts ---2::" + foundRows.Length, LoggingLevel.INFO);
                    if (foundRows.Length > 0)
                    {
                        GroupOnlineOutlookcontacts = foundRows.CopyToDataTable();
                        if (GroupOnlineOutlookcontacts != null)
                        {
                            // Setting DefaultView.Sort and then calling ToTable yields a new table
                            // whose rows are physically ordered by chatScreenname.
                            GroupOnlineOutlookcontacts.DefaultView.Sort = "chatScreenname ASC";
                            GroupOnlineOutlookcontacts = GroupOnlineOutlookcontacts.DefaultView.ToTable();
                        }
                        Helper.WriteToLogFile("GetContacts ---3::" + foundRows.Length, LoggingLevel.INFO);
                        DataRow[] foundRows1;
                        // Heading rows are selected without Query, and only when at least one
                        // Outlook-online contact matched, so a heading never appears without its
                        // group.
                        foundRows1 = ContactMasterDataTable.Select("chatPresenceType='" + (Int32)MangoControls.PresenceType.OutlookOnlineHeading + "'");
                        if (foundRows1.Length > 0)
                        {
                            GroupOfflineOutlookcontacts = foundRows1.CopyToDataTable();
                        }
                        Helper.WriteToLogFile("GetContacts ---4::" + foundRows1.Length, LoggingLevel.INFO);
                    }
                    // Mobile contacts are included only when the current site's isInviteSetting is
                    // on; their heading is fetched only if mobile contacts were found.
                    if (this.inviteColleagues_Email.MainControl.CurrentSite.isInviteSetting)
                    {
                        Helper.WriteToLogFile("GetContacts ---5::", LoggingLevel.INFO);
                        DataRow[] foundRows_mobileOnline;
                        foundRows_mobileOnline = ContactMasterDataTable.Select("chatPresenceType='" + (Int32)MangoControls.PresenceType.MobileOnlineContact + "'" + Query);
                        if (foundRows_mobileOnline.Length > 0)
                        {
                            Helper.WriteToLogFile("GetContacts ---6::" + foundRows_mobileOnline.Length, LoggingLevel.INFO);
                            ContactTableMobileOnline = foundRows_mobileOnline.CopyToDataTable();
                            if (ContactTableMobileOnline != null)
                            {
                                ContactTableMobileOnline.DefaultView.Sort = "chatScreenname ASC";
                                ContactTableMobileOnline = ContactTableMobileOnline.DefaultView.ToTable();
                            }
                            DataRow[] foundRows_mobileOffline;
                            foundRows_mobileOffline = ContactMasterDataTable.Select("chatPresenceType='" + (Int32)MangoControls.PresenceType.MobileOnlineHeading + "'");
                            if (foundRows_mobileOffline.Length > 0)
                            {
                                ContactTableMobileOffline = foundRows_mobileOffline.CopyToDataTable();
                            }
                            Helper.WriteToLogFile("GetContacts ---6::" + foundRows_mobileOffline.Length, LoggingLevel.INFO);
                        }
                    }


                    DataTable MainContacts = null;
                    // Starts with no columns; DataTable.Merge adds the missing columns from the
                    // first merged table, so the result takes the source schema.
                    MainContacts = new DataTable();

                    // The merge order puts each heading before its contacts. Each merge failure is
                    // logged and skipped, so the other groups still go into the result.
                    if (GroupOfflineOutlookcontacts != null)
                    {
                        try
                        {
                            MainContacts.Merge(GroupOfflineOutlookcontacts);
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("InviteColleague Outlookcontacts1.Merge Ex1::" + Ex.Message.ToString(), LoggingLevel.ERROR, null, true);
                        }
                    }
                    if (GroupOnlineOutlookcontacts != null)
                    {
                        try
                        {
                            MainContacts.Merge(GroupOnlineOutlookcontacts);
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("InviteColleague Outlookcontacts2.Merge Ex1::" + Ex.Message.ToString(), LoggingLevel.ERROR, null, true);
                        }
                    }
                    if (ContactTableMobileOffline != null)
                    {
                        try
                        {
                            MainContacts.Merge(ContactTableMobileOffline);
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("InviteColleague Outlookcontacts3.Merge Ex1::" + Ex.Message.ToString(), LoggingLevel.ERROR, null, true);
                        }
                    }
                    if (ContactTableMobileOnline != null)
                    {
                        try
                        {
                            MainContacts.Merge(ContactTableMobileOnline);
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("InviteColleague Outlookcontacts4.Merge Ex1::" + Ex.Message.ToString(), LoggingLevel.ERROR, null, true);
                        }
                    }


                    // Turning an empty result into null lets callers treat "no contacts" through
                    // their null checks alone.
                    if (MainContacts.Rows.Count <= 0)
                        MainContacts = null;


                    return MainContacts;
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetOutlookContacts Ex_" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
                return null;
            }
        }

        /// <summary>
        /// Runs RefreshContatcs on a thread-pool thread through the delegate's BeginInvoke, so the
        /// constructor returns without waiting for the network fetch.
        /// </summary>
        private void ShowContacts()
        {
            try
            {
                DoWorkDelegate worker;
                worker = RefreshContatcs;
                worker.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email ShowContacts" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        private delegate void DoWorkDelegate();
        /// <summary>
        /// Needs a non-empty Google token, the colleague list control and its master list, and no
        /// refresh already running. It fetches Google contacts synchronously on the calling thread
        /// and then merges them into this window's lists.
        /// </summary>
        public void RefreshContatcs()
        {
            try
            {
                if (inviteColleagues_Email.MainControl.Google_AccessToken != null && inviteColleagues_Email.MainControl.Google_AccessToken != string.Empty && inviteColleagues_Email.MainControl.chatColleaguesListControl != null
                    && inviteColleagues_Email.MainControl.chatColleaguesListControl.chatColleagueMasterList != null && ISGoogleRefreshflag == false)
                {
                    ISGoogleRefreshflag = true;
                    // Asks the colleague list control to fetch Google contacts automatically
                    // before the token-based fetch on the next line.
                    inviteColleagues_Email.MainControl.chatColleaguesListControl.autoFetchContact_Google = true;
                    inviteColleagues_Email.MainControl.chatColleaguesListControl.GetGoogleContacts(inviteColleagues_Email.MainControl.Google_AccessToken, true);
                    RefreshGoogleContatcts();
                    ISGoogleRefreshflag = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshContatcs Ex_" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Re-reads the filtered Google table and adds any rows missing from Googlecontacts,
        /// leaving out the current user. It then rebuilds both lists on the UI thread. Nothing
        /// happens until Googlecontacts exists, so the first build comes only from the
        /// CustomChatTeamCompleted handler.
        /// </summary>
        public void RefreshGoogleContatcts()
        {
            try
            {
                DataTable Googlecontacts_refresh = GetContacts(Googlequery, this.inviteColleagues_Email.MainControl.chatColleaguesListControl.GoogleContatctTable);
                if (Googlecontacts_refresh!=null && Googlecontacts != null)
                {
                    DataTable ListboxDataTable = null;
                    DataTable Googlecontacts_new = Googlecontacts_refresh.Clone();
                    String emailID_again;
                    DataRow[] foundRow_Already;
                    ListboxDataTable = null;
                    MainFrame.UpdaterDelegateNew updater = null;
                    for (int i = 0; i < Googlecontacts_refresh.Rows.Count; i++)
                    {
                        // Sets the photo or placeholder visibility on every refreshed row,
                        // including rows that are skipped below.
                        DisplayPlaceHolder(Googlecontacts_refresh.Rows[i]);
                        // Leaves out the signed-in user by comparing lowercased chatEmailID with
                        // the site's UserID.
                        if (Googlecontacts_refresh.Rows[i]["chatEmailID"] != null && Googlecontacts_refresh.Rows[i]["chatEmailID"].ToString().ToLower() != inviteColleagues_Email.MainControl.CurrentSite.UserID.ToLower())
                        {
                            emailID_again = Googlecontacts_refresh.Rows[i]["chatEmailID"].ToString();
                            foundRow_Already = Googlecontacts.Select("chatEmailID = '" + emailID_again.Replace("'", "''") + "'");
                            if (foundRow_Already.Length == 0)
                            {
                                Googlecontacts_new.Rows.Add(Googlecontacts_refresh.Rows[i].ItemArray);
                                DataRow dr = Googlecontacts.NewRow();
                                dr.ItemArray = Googlecontacts_refresh.Rows[i].ItemArray;

                                // New Outlook-online contacts go to index 1, directly after the
                                // heading row. The heading is first added at position zero if it
                                // is missing, so index 1 is always right after it.
                                if (Googlecontacts_refresh.Rows[i]["chatPresenceType"].ToString() == ((Int32)MangoControls.PresenceType.OutlookOnlineContact).ToString())
                                {
                                    DataRow[] rr = Googlecontacts.Select("chatPresenceType = '" + ((Int32)MangoControls.PresenceType.OutlookOnlineHeading) + "'");
                                    if (rr.Length == 0)
                                    {
                                        this.inviteColleagues_Email.MainControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(Googlecontacts, this.inviteColleagues_Email.MainControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                    }

                                    Googlecontacts.Rows.InsertAt(dr, 1);
                                    this.Dispatcher.Invoke(updater = delegate
                                    {
                                        if (ListboxDataTable != null)
                                        {
                                            DataRow dr1 = ListboxDataTable.NewRow();
                                            dr1.ItemArray = Googlecontacts_refresh.Rows[i].ItemArray;
                                            DataRow[] rr1 = ListboxDataTable.Select("chatPresenceType = '" + ((Int32)MangoControls.PresenceType.OutlookOnlineHeading) + "'");
                                            if (rr1.Length == 0)
                                            {
                                                this.inviteColleagues_Email.MainControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(ListboxDataTable, this.inviteColleagues_Email.MainControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                            }
                                            ListboxDataTable.Rows.InsertAt(dr1, 1);
                                        }
                                    });
                                }
                                else
                                {
                                    if (ListboxDataTable != null && Googlecontacts.Rows.Count == ListboxDataTable.Rows.Count)
                                    {
                                        DataRow[] rr1 = ListboxDataTable.Select("chatPresenceType = '" + ((Int32)MangoControls.PresenceType.OutlookOfflineHeading) + "'");
                                        if (rr1.Length == 0)
                                        {
                                            this.inviteColleagues_Email.MainControl.chatColleaguesListControl.AddoutlookOthergroupheader(ListboxDataTable);
                                        }
                                        ListboxDataTable.Rows.Add(Googlecontacts_refresh.Rows[i].ItemArray);
                                    }
                                    // Every other new contact is appended at the end, after an
                                    // offline heading is added if none exists yet.
                                    DataRow[] rr2 = Googlecontacts.Select("chatPresenceType = '" + ((Int32)MangoControls.PresenceType.OutlookOfflineHeading) + "'");
                                    if (rr2.Length == 0)
                                    {
                                        this.inviteColleagues_Email.MainControl.chatColleaguesListControl.AddoutlookOthergroupheader(Googlecontacts);
                                    }
                                    Googlecontacts.Rows.Add(dr);
                                }
                            }

                        }
                    }
                    // The UI update is queued with BeginInvoke and re-splits the whole
                    // Googlecontacts table, so each list again shows its first Fetchcount rows.
                    // The progress bar and Google button are hidden afterwards.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DataTable tableMyDomain = GetContacts_MyDomain(Googlecontacts);
                        ShowMyContactDomain(tableMyDomain);
                        ShowMyContactOther(tableAllOtherContact);
                        brdContact.Visibility = Visibility.Visible;
                        txtSelectContact.Visibility = Visibility.Visible;
                        Google.Visibility = Visibility.Collapsed;
                        Progressbar.Visibility = System.Windows.Visibility.Collapsed;
                    }));
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkeidnDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }
        private delegate void UpdateNotificationUIDelegate();
        /// <summary>
        /// Shows the profile image only when chatPhoto is non-empty and is not the default user
        /// image; otherwise it shows the placeholder. The column lookup falls back to a
        /// case-insensitive match, so "chatphoto" reads the same column as "chatPhoto".
        /// </summary>
        private void DisplayPlaceHolder(DataRow  dataRow)
        {
            dataRow["gridProfileImageVisibility"] = "Collapsed";
            dataRow["gridProfilePlaceHolderVisibility"] = "Visible";
            if (!string.IsNullOrEmpty(dataRow["chatPhoto"].ToString()) && !(dataRow["chatphoto"].ToString().Equals("pack://application:,,,/Resources/UserControl/chat_defaultuser.png")))
            {
                dataRow["gridProfileImageVisibility"] = "Visible";
                dataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";
            }
        }
        /// <summary>
        /// Treats any token other than the empty string as a login. An exception while reading it
        /// is logged and counted as no login.
        /// </summary>
        private bool IsGoogleLogin()
        {
            try
            {
                if (inviteColleagues_Email.MainControl.Google_AccessToken != string.Empty)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email IsGoogleLogin" + ex.Message, LoggingLevel.ERROR, null, true);
            }
            return false;
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Hands Google sign-in to the colleague list control's own button handler, and only when
        /// that control and its master list exist.
        /// </summary>
        private void Google_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (inviteColleagues_Email.MainControl.chatColleaguesListControl != null && inviteColleagues_Email.MainControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    inviteColleagues_Email.MainControl.chatColleaguesListControl.btnGoogle_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Google_Click Ex_" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }

        }

        /// <summary>
        /// Closes this window before opening the Outlook invite window modally with the same
        /// parent.
        /// </summary>
        private void lnkViewOutlook_Click(object sender, RoutedEventArgs e)
        { 
            this.Close();
            InviteColleagues_Outlook outlook = new InviteColleagues_Outlook(inviteColleagues_Email);
            outlook.ShowDialog();
        }

        private void colleagueoutlokListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void Listbox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnGoogle_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void btnGoogle_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// The UI is blocked before sending, and UnBlockUI runs in the response handler, or in
        /// CallInvitecollService when the send itself throws.
        /// </summary>
        private void btnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            BlockUI();
            // The checked IDs are read from the list tables here on the UI thread, before the work
            // moves to the background thread.
            string EmailIDs = GetEmails();
            DoWorkOneArgDelegate worker;
            worker = CallInvitecollService;
            worker.BeginInvoke(EmailIDs, null, null);

        }
        private delegate void DoWorkOneArgDelegate(String EmailIDs);

        /// <summary>
        /// Runs on a thread-pool thread. It subscribes the response handler before sending, so the
        /// reply is handled in OnSendFenroDorInvitationResponseResponse. The request goes to the
        /// site URL followed by "/api/users.json".
        /// </summary>
        public void CallInvitecollService(string EmailIDs)
        {
            try
            {

                FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(this.inviteColleagues_Email.MainControl.CurrentSite.URL);
                fenroDorJsonConnector.FormName = "AddAccount";

                lstrInviteUserJSON = string.Empty;

                // The handler removes itself in OnSendFenroDorInvitationResponseResponse, so each
                // connector raises it to this window once.
                fenroDorJsonConnector.SendFenroDorInvitationResponseEvent += new FenroDorJsonConnector.NotifySendFenroDorInvitationResponseEvent(OnSendFenroDorInvitationResponseResponse);
                lstrInviteUserJSON = fenroDorJsonConnector.sendFenroDorInvitation(this.inviteColleagues_Email.MainControl.CurrentSite.URL + "/api/users.json", EmailIDs, "", false);


                #region Google analytics Logging
                String Category = "Invitations";
                String Action = "Invitations Sent Gmail";
                String Label = "Count : " + EmailIDs.Split(',').GetLength(0);

                SeldaTra.GoogleAnalyticsLogger.LogEvent(Category, Action, Label);

                #endregion
            }
            catch (Exception ex)
            {
                // This runs off the UI thread, so UnBlockUI is queued on the dispatcher rather
                // than called directly.
                lstrInviteUserJSON = "#error";
                Helper.WriteToLogFile("CallInvitecollService Ex_" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
                this.Dispatcher.BeginInvoke(new Action(UnBlockUI));
            }
        }
        /// <summary>
        /// Runs its work on the UI thread at Background priority. It unblocks the UI, unsubscribes
        /// from the connector that raised the event and reads the reply from the request data. A
        /// suspended domain or deactivated user closes the window, starts logout and shows the
        /// error. Otherwise it shows any success message, clears the request object, refreshes the
        /// colleague list and closes.
        /// </summary>
        private void OnSendFenroDorInvitationResponseResponse(object sender)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UnBlockUI();
                // The event sender must be a SoldaFen; the cast throws otherwise.
                SoldaFen soldaFen = (SoldaFen)sender;
                soldaFen.mobjConnector.SendFenroDorInvitationResponseEvent -= OnSendFenroDorInvitationResponseResponse;
                lstrInviteUserJSON = soldaFen.requestData.strResponse;

                // The suspension check runs only for a non-empty reply whose parsed data set
                // contains an "error" table.
                if (lstrInviteUserJSON != string.Empty && soldaFen.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON).Tables["error"] != null)
                {
                    {
                        #region " to check for suspension "
                        var tempDataSet = soldaFen.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                        var suspended = inviteColleagues_Email.MainControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (suspended == true)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Close();
                                UpdateNotificationUIDelegate handler;
                                handler = inviteColleagues_Email.MainControl.footerUserControl.doLogout;
                                // Logout runs on a thread-pool thread through the delegate's
                                // BeginInvoke, and the error message is then shown over the main
                                // application window.
                                handler.BeginInvoke(null, null);
                                String lstrMessage = inviteColleagues_Email.MainControl.getErrorMessageString(tempDataSet);
                                ConnectorHelper.ShowMessage(lstrMessage, "FenroDor for Windows", "OK", "Error", inviteColleagues_Email.MainControl.mainApplicationWindowObject);
                            }));
                            // Returning here skips the success message, the colleague list refresh
                            // and the clearing of the request data.
                            return;
                        }
                        #endregion
                    }
                }
                var ds = soldaFen.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);

                if (ds != null && ds.Tables.Contains("error"))
                {
                    var tableError = ds.Tables["error"];
                    // Takes the message from the first error row. A non-empty message replaces the
                    // reply; for example, "Invalid address" becomes "Invalid address#error".
                    var message = tableError.Rows[0]["message"].ToString();
                    if (message != string.Empty)
                        lstrInviteUserJSON = message + "#error";
                }


                var offset = soldaFen.requestData.strOffsetValue;

                FenroDorJsonConnector con = new FenroDorJsonConnector(this.inviteColleagues_Email.MainControl.CurrentSite.URL);

                // A new connector is created here only to parse the reply into a data set.
                DataSet success = con.GetDataSetFromJSON(lstrInviteUserJSON);

                // A "success" table in the reply makes its first message appear in a green-check
                // dialog owned by this window.
                if (success.Tables.Contains("success"))
                {
                    String strmsg = success.Tables["success"].Rows[0]["message"].ToString();
                    ConnectorHelper.ShowMessage(strmsg, "FenroDor for Windows", "OK", "GreenCheckMark", this);
                }

                // Runs after every read of requestData, because the request object is cleared
                // here.
                soldaFen.nullifySoldaFenDataObject(soldaFen);
                Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---4", LoggingLevel.ERROR, null, false);
                inviteColleagues_Email.MainControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                this.Close();
            }), System.Windows.Threading.DispatcherPriority.Background);
          
        }


        #region "User defined Methods"
        private string GetEmails()
        {
            string EmailIDs = string.Empty;
            try
            {
                DataTable dt = (DataTable)colleagueGoogleListView_All.DataContext;
                // If the other-contacts list has no data context, it is skipped and the company
                // list is still read.
                DataRow[] drcon = dt != null ? dt.Select() : new DataRow[0];
                foreach (DataRow dr in drcon)
                {
                    if (dr["chatWebURL"].ToString().ToUpper().Equals("TRUE"))
                    {
                        if (EmailIDs == string.Empty)
                        {
                            EmailIDs = "\"" + dr["chatcolleagueid"] + "\"";
                        }
                        else
                        {
                            EmailIDs = EmailIDs + ",\"" + dr["chatcolleagueid"] + "\"";
                        }
                    }
                }

                // A null company data context makes Select throw. The catch logs it and returns
                // the IDs already collected from the others list.
                dt = (DataTable)colleagueGoogleListView_Company.DataContext;
                drcon = dt.Select();
                foreach (DataRow dr in drcon)
                {
                    if (dr["chatWebURL"].ToString().ToUpper().Equals("TRUE"))
                    {
                        if (EmailIDs == string.Empty)
                        {
                            EmailIDs = "\"" + dr["chatcolleagueid"] + "\"";
                        }
                        else
                        {
                            EmailIDs = EmailIDs + ",\"" + dr["chatcolleagueid"] + "\"";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkeidnDownloadImages GetEmails" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
            return EmailIDs;
        }
        #endregion

        #region "Progressbar statuses"
        /// <summary>
        /// Disables the whole window and swaps the invite button for the progress bar. It touches
        /// UI elements, so it must run on the UI thread.
        /// </summary>
        private void BlockUI()
        {
            this.IsEnabled = false;
            btnEmailInvite.Visibility = System.Windows.Visibility.Hidden;
            ProgressBarsendInvite.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Reverses BlockUI. The progress bar is collapsed rather than hidden, so it gives up its
        /// layout space.
        /// </summary>
        private void UnBlockUI()
        {
            this.IsEnabled = true;
            btnEmailInvite.Visibility = System.Windows.Visibility.Visible;
            ProgressBarsendInvite.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

        private void chkBoxsameoutlookItem_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void chkBoxsameoutlookItem_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Select-all for the others list: writes "true" into chatWebURL of every bound row, which
        /// is the flag GetEmails reads. A null data context is logged through the catch.
        /// </summary>
        private void chkMyOtherContacts_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable dt = (DataTable)colleagueGoogleListView_All.DataContext;
                DataRow[] drcon = dt.Select();
                foreach (DataRow dr in drcon)
                {
                    dr["chatWebURL"] = "true";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chkMyOtherContacts_Checked" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Clears the select-all for the others list by writing "false" into chatWebURL of every
        /// bound row.
        /// </summary>
        private void chkMyOtherContacts_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable dt = (DataTable)colleagueGoogleListView_All.DataContext;
                DataRow[] drcon = dt.Select();
                foreach (DataRow dr in drcon)
                {
                    dr["chatWebURL"] = "false";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chkMyOtherContacts_Unchecked" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Select-all for the company list, using the same chatWebURL flag that GetEmails reads.
        /// </summary>
        private void chkMyCompanyContacts_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable dt = (DataTable)colleagueGoogleListView_Company.DataContext;
                DataRow[] drcon = dt.Select();
                foreach (DataRow dr in drcon)
                {
                    dr["chatWebURL"] = "true";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chkMyOtherContacts_Checked" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Clears the select-all for the company list by writing "false" into chatWebURL of every
        /// bound row.
        /// </summary>
        private void chkMyCompanyContacts_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable dt = (DataTable)colleagueGoogleListView_Company.DataContext;
                DataRow[] drcon = dt.Select();
                foreach (DataRow dr in drcon)
                {
                    dr["chatWebURL"] = "false";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chkMyOtherContacts_Unchecked" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }



        /// <summary>
        /// Sets chatPhoto on the first row whose chatEmailID matches, first in Googlecontacts on
        /// the calling thread, then in both bound list tables. The list tables hold copies made by
        /// ImportRow, so each is updated separately. A null ID is matched as the empty string, and
        /// nothing happens while Googlecontacts is null.
        /// </summary>
        public void RefreshGoogleDownloadImages(String collugid, String Preview_URL)
        {
            try
            {
                if (Googlecontacts != null)
                {
                    DataRow[] foundRows;
                    foundRows = Googlecontacts.Select("chatEmailID = '" + (collugid ?? string.Empty).Replace("'", "''") + "'");
                    if (foundRows.Length > 0)
                    {
                        foundRows[0]["chatPhoto"] = Preview_URL;
                    }
                    MainFrame.UpdateDelegate updater = null;
                    // Invoke waits until the list tables have been updated on the UI thread.
                    // Exceptions inside the delegate are logged there and do not reach the outer
                    // catch.
                    this.Dispatcher.Invoke(updater = delegate
                   {
                       try
                       {
                           if (colleagueGoogleListView_All != null && colleagueGoogleListView_All.DataContext != null)
                           {
                               DataTable ListboxDataTable = colleagueGoogleListView_All.DataContext as DataTable;
                               if (ListboxDataTable != null)
                               {
                                   DataRow[] foundRows1;
                                   foundRows1 = ListboxDataTable.Select("chatEmailID = '" + (collugid ?? string.Empty).Replace("'", "''") + "'");
                                   if (foundRows1.Length > 0)
                                   {
                                       foundRows1[0]["chatPhoto"] = Preview_URL;
                                   }
                               }
                           }
                           if (colleagueGoogleListView_Company != null && colleagueGoogleListView_Company.DataContext != null)
                           {
                               DataTable ListboxDataTable = colleagueGoogleListView_Company.DataContext as DataTable;
                               if (ListboxDataTable != null)
                               {
                                   DataRow[] foundRows1;
                                   foundRows1 = ListboxDataTable.Select("chatEmailID = '" + (collugid ?? string.Empty).Replace("'", "''") + "'");
                                   if (foundRows1.Length > 0)
                                   {
                                       foundRows1[0]["chatPhoto"] = Preview_URL;
                                   }
                               }
                           }
                       }
                       catch (Exception ex)
                       {
                           Helper.WriteToLogFile("RefreshGoogleDownloadImages Ex_ListboxDataTable" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
                       }
                   });
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshGoogleDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }
        }




    }
}
