/*
 * Lists the user's Outlook-sourced colleagues in two groups, those on the current site's email
 * domain and all others, lets the user tick them, and sends the ticked ids as invitations.
 * GetContacts filters and orders the list control's Outlook master table, RefreshOutlookContatcts
 * merges new rows into the shared Outlookcontacts table, and GetContacts_MyDomain splits that
 * table for the two list views, each showing one Fetchcount page. ISOutlookRefreshflag keeps
 * refreshes from overlapping. Ticks live in each row's chatWebURL column; GetEmails collects them,
 * CallInvitecollService posts them off the UI thread, and the response handler reports and closes.
 */
using SeldaTra;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SqlClient;
using System.Diagnostics;

namespace DorteVan.InviteColleagues
{
    /// <summary>
    /// Interaction logic for InviteColleagues_Outlook.xaml
    /// </summary>
    public partial class InviteColleagues_Outlook : Window
    {
        /// <summary>
        /// The owning invite window; the current site, the colleague list control and every contact
        /// master table are reached through its MainControl.
        /// </summary>
        InviteColleagues_Email inviteColleagues_Email;


        /// <summary>
        /// Shared working table of Outlook contacts. Null means nothing has loaded yet, which
        /// chatColleaguesListControl_CustomChatTeamCompleted tests before loading;
        /// RefreshOutlookContatcts adds only rows whose chatEmailID it does not already hold.
        /// </summary>
        System.Data.DataTable Outlookcontacts = null;

        /// <summary>
        /// Appended straight after the presence clause in GetContacts filters, so it must begin
        /// with AND; it narrows the available and invited rows to chatType 3.
        /// </summary>
        string Outlookquery = "AND chatType='3'";

        /// <summary>
        /// Set while a refresh runs so RefreshContatcs and Google_Click skip starting a second one.
        /// </summary>
        bool ISOutlookRefreshflag = false;

        /// <summary>
        /// Parameterless delegate whose BeginInvoke lets ShowContacts run RefreshContatcs on a
        /// thread-pool thread.
        /// </summary>
        private delegate void DoWorkDelegate();
        public int offsetValue = 1;
        public System.Data.DataTable Linkedincontacts = null;
        /// <summary>
        /// GetNRowsFromDataTable clears this on every exit path.
        /// </summary>
        bool isInScrollBarFetchingList = false;
        /// <summary>
        /// Started on the UI thread when a refresh finds no Outlook contacts; this class starts it
        /// only when something has assigned it.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer OutlookSuccessFailedTimer = null;
        /// <summary>
        /// Page size: each list view is first filled with at most this many rows.
        /// </summary>
        int Fetchcount = 30;
        /// <summary>
        /// Second output of GetContacts_MyDomain, holding the rows whose domain differs from the
        /// site's; it is replaced on every split and read by ShowMyContactOther right after.
        /// </summary>
        System.Data.DataTable tableAllOtherContact = null;

        public InviteColleagues_Outlook(InviteColleagues_Email inviteColleagues_Email)
        {
            InitializeComponent();
            this.inviteColleagues_Email = inviteColleagues_Email;


            this.lblGoogle.Text = "Office Chat one-click connection with Outlook allows you to ";
            this.lblGoogle_third.Text = "conversation without leaving Office Chat";

            // IsOutlookContactFetch fills Outlookcontacts from whatever the list control already
            // holds. When that works the refresh runs in the background behind the progress bar;
            // when it fails it has already run Google_Click, and the connect panel is shown
            // instead.
            if (!IsOutlookContactFetch())
            {
                Google.Visibility = Visibility.Visible;
                Progressbar.Visibility = Visibility.Collapsed;
            }
            else
            {
                Progressbar.Visibility = Visibility.Visible;
                ShowContacts();
            }

            // Lets contacts that finish fetching after the window opens still fill the lists,
            // provided none had loaded by then.
            if (inviteColleagues_Email.MainControl.chatColleaguesListControl != null)
            {
                inviteColleagues_Email.MainControl.chatColleaguesListControl.CustomChatTeamCompleted += chatColleaguesListControl_CustomChatTeamCompleted;
            }
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        private bool IsOutlookContactFetch()
        {
            // The list control may be null, in which case GetContacts receives null and returns
            // null.
            Outlookcontacts = GetContacts(Outlookquery, inviteColleagues_Email.MainControl.chatColleaguesListControl != null ? inviteColleagues_Email.MainControl.chatColleaguesListControl.chatOutlookColleagueMasterList : null);
            if (Outlookcontacts !=null)
            {
                return true;
            }
            else
            {
                // With nothing loaded yet, starts a fetch from Outlook as if the connect button
                // had been pressed, then reports false so the constructor shows the connect panel.
                Google_Click(null, null);
                return false;
            }
           
        }

        /// <summary>
        /// Catches everything, so a failure while handling the event is only logged and never
        /// reaches the code raising it.
        /// </summary>
        void chatColleaguesListControl_CustomChatTeamCompleted(object sender, EventArgs e)
        {
            try
            {
                // Only acts while nothing has been loaded yet, so a later completion does not
                // rebuild lists the user may already be ticking. Like the first load, this path
                // reads chatOutlookColleagueMasterList.
                if (Outlookcontacts == null)
                {
                    Outlookcontacts = GetContacts(Outlookquery, inviteColleagues_Email.MainControl.chatColleaguesListControl.chatOutlookColleagueMasterList);
                    if (Outlookcontacts != null)
                    {
                        // The event may arrive on another thread, so the list views are built on
                        // the UI thread at Background priority; Invoke waits until that work is
                        // done.
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            // GetContacts_MyDomain also refills tableAllOtherContact, which the
                            // following line reads, so this order matters.
                            var table = GetContacts_MyDomain(Outlookcontacts);
                            ShowMyContactDomain(table);
                            ShowMyContactOther(tableAllOtherContact);
                            Google.Visibility = Visibility.Collapsed;
                            brdContact.Visibility = Visibility.Visible;
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chatColleaguesListControl_CustomChatTeamCompleted" + ex.Message, LoggingLevel.Info);
            }
        }

        /// <summary>
        /// Binds the first Fetchcount rows of the other-domain table, or hides the heading grid and
        /// list together when the table is null or empty; whenever rows are shown it also shows the
        /// shared footer.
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
                    // Passing null as the list table asks GetNRowsFromDataTable for a fresh table
                    // with rows 0 up to Fetchcount; 45 rows give 30, while 12 rows give all 12 and
                    // set the list's Tag.
                    colleagueGoogleListView_All.DataContext = GetNRowsFromDataTable(tableAllOtherContact, null, 0, Fetchcount, colleagueGoogleListView_All);
                    gridFooter.Visibility = Visibility.Visible;

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chatColleaguesListControl_CustomChatTeamCompleted" + ex.Message, LoggingLevel.Info);
            }
        }

        /// <summary>
        /// Same pattern as ShowMyContactOther, for the same-domain list and its heading grid.
        /// </summary>
        private void ShowMyContactDomain(System.Data.DataTable tableMyDomain)
        {

            try
            {
                if (tableMyDomain == null || tableMyDomain.Rows.Count == 0)
                {
                    gridMycompanyEmails.Visibility = Visibility.Collapsed;
                    colleagueGoogleListView_Company.Visibility = Visibility.Collapsed;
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
                Helper.WriteToLogFile("InviteColleagues_Email ShowMyContactDomain" + ex.Message, LoggingLevel.Info);
            }
        }

        /// <summary>
        /// Splits the contacts into rows whose chatcolleagueid host equals the current site's email
        /// host, which are returned, and the rest, which go to tableAllOtherContact; both start as
        /// empty copies of the input's columns.
        /// </summary>
        private DataTable GetContacts_MyDomain(DataTable Googlecontacts)
        {
            System.Data.DataTable dtr = null;

            try
            {
                // If the input is null, Clone throws, the outer catch logs it and null is
                // returned.
                dtr = Googlecontacts.Clone();
                tableAllOtherContact = Googlecontacts.Clone();

                // The site's own email address sets the domain; a value that does not parse as an
                // address throws here, leaving both tables empty.
                string Domain = inviteColleagues_Email.MainControl.CurrentSite.EmailID;
                System.Net.Mail.MailAddress addr = new System.Net.Mail.MailAddress(Domain);
                string SameDomainEmailID = addr.Host;

                string[] parts = SameDomainEmailID.Split('.');
                System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Globalization.TextInfo textInfo = cultureInfo.TextInfo;

                // The heading uses the first label of the host in title case, so a host of
                // acme.co.uk gives "Acme Contacts".
                txtNamdMyCompanyContacts.Text = textInfo.ToTitleCase(parts[0]) + " Contacts";

                // Select with no filter returns every row, so rows are walked in table order and
                // keep that order in both outputs.
                DataRow[] dr = Googlecontacts.Select();

                foreach (DataRow dr1 in dr)
                {
                    try
                    {
                        string gmailID = dr1["chatcolleagueid"].ToString();
                        // An id that does not parse as an address throws into the empty catch, so
                        // that row lands in neither table.
                        System.Net.Mail.MailAddress addr12 = new System.Net.Mail.MailAddress(gmailID);
                        string DomainEmailID = addr12.Host;

                        // Hosts are compared whole and without regard to case: Mail.Acme.com
                        // matches mail.acme.com, but mail.acme.com does not match acme.com.
                        if (DomainEmailID.ToUpper().Equals(SameDomainEmailID.ToUpper()))
                        {
                            // ImportRow copies the row's values into the target table and leaves
                            // the source table unchanged.
                            dtr.ImportRow(dr1);

                        }
                        else
                        {
                            tableAllOtherContact.ImportRow(dr1);
                        }
                    }
                    catch
                    {
                    }





                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email GetContacts_MyDomain" + ex.Message, LoggingLevel.Info);

            }
            return dtr;
        }
        /// <summary>
        /// Copies rows from startRow up to but not including EndRow out of MainDataTable, into a
        /// new table with the same columns when ListboxDataTable is null, otherwise appended after
        /// the rows ListboxDataTable already holds, which is then returned.
        /// </summary>
        public DataTable GetNRowsFromDataTable(DataTable MainDataTable, DataTable ListboxDataTable, int startRow, int EndRow, ListBox TabListbox)
        {
            try
            {
                // EndRow is clamped to the row count and reaching the end sets the list box Tag to
                // "Succses"; with 45 rows, a call for 30 to 60 copies rows 30 to 44 and sets the
                // Tag.
                if (EndRow >= MainDataTable.Rows.Count)
                {
                    EndRow = MainDataTable.Rows.Count;
                    TabListbox.Tag = "Succses";
                }
                if (ListboxDataTable == null)
                {
                    // Clone copies the columns and constraints but no rows.
                    var Newtable = MainDataTable.Clone();
                    if (Newtable != null)
                    {
                        for (int i = startRow; i < EndRow; i++)
                        {
                            Newtable.ImportRow(MainDataTable.Rows[i]);
                        }
                    }

                    isInScrollBarFetchingList = false;
                    return Newtable;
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


                Helper.WriteToLogFile("GetNRowsFromDataTable Ex_" + ex.Message.ToString(), LoggingLevel.Info);

            }
            // On any exception the caller receives null, which ends up as the list view's
            // DataContext.
            isInScrollBarFetchingList = false;
            return null;
        }


        /// <summary>
        /// Builds a new table from ContactMasterDataTable; returns null when the master table is
        /// null, when nothing matched, or when an exception escapes.
        /// </summary>
        public System.Data.DataTable GetContacts(string Query, System.Data.DataTable ContactMasterDataTable)
        {
            try
            {
                Helper.WriteToLogFile("GetContacts ---1::" + Query, LoggingLevel.Trace, null, false);
                if (ContactMasterDataTable != null)
                {
                    DataTable inactiveCol = null;
                    DataTable activeCol = null;
                    DataTable InvitecollCol = null;
                    DataTable inviteOtherCollCol = null;

                    // Query is joined directly to this clause, so with the default Outlookquery
                    // the filter reads chatPresenceType='n'AND chatType='3'.
                    DataRow[] activeContactArray = ContactMasterDataTable.Select("chatPresenceType='" + (int)Radical.eHeaderpresenceType.AvailableContact + "'" + Query);
                    Helper.WriteToLogFile("GetContacts ---2::" + activeContactArray.Length, LoggingLevel.Trace, null, false);
                    if (activeContactArray.Length > 0)
                    {
                        activeCol = activeContactArray.CopyToDataTable();

                        if (activeCol != null)
                        {
                            // Sorting through DefaultView and then ToTable yields a new table
                            // whose rows are in chatScreenname order.
                            activeCol.DefaultView.Sort = "chatScreenname ASC";
                            activeCol = activeCol.DefaultView.ToTable();
                        }
                        Helper.WriteToLogFile("GetContacts ---3::" + activeContactArray.Length, LoggingLevel.Trace, null, false);

                        // Offline rows are fetched only when available ones exist, and their
                        // filter has no Query appended.
                        DataRow[] inactiveContactArray = ContactMasterDataTable.Select("chatPresenceType='" + (int)Radical.eHeaderpresenceType.OfflineContact + "'");
                        if (inactiveContactArray.Length > 0)
                        {

                            inactiveCol = inactiveContactArray.CopyToDataTable();

                        }
                        Helper.WriteToLogFile("GetContacts ---4::" + inactiveContactArray.Length, LoggingLevel.Trace, null, false);
                    }

                    // fetching invites
                    if (inviteColleagues_Email.MainControl.CurrentSite.isInviteSetting == true)
                    {
                        Helper.WriteToLogFile("GetContacts ---5::", LoggingLevel.Trace, null, false);
                        DataRow[] InvitecontactArray = ContactMasterDataTable.Select("chatPresenceType='" + (int)Radical.eHeaderpresenceType.InvitedContact + "'" + Query);
                        if (InvitecontactArray.Length > 0)
                        {
                            Helper.WriteToLogFile("GetContacts ---6::" + InvitecontactArray.Length, LoggingLevel.Trace, null, false);
                            InvitecollCol = InvitecontactArray.CopyToDataTable();
                            if (InvitecollCol != null)
                            {
                                InvitecollCol.DefaultView.Sort = "chatScreenname ASC";
                                InvitecollCol = InvitecollCol.DefaultView.ToTable();
                            }
                            DataRow[] inviteOtherCollContactArray = ContactMasterDataTable.Select("chatPresenceType='" + (int)Radical.eHeaderpresenceType.InviteOtherGroup + "'");
                            if (inviteOtherCollContactArray.Length > 0)
                            {

                                inviteOtherCollCol = inviteOtherCollContactArray.CopyToDataTable();

                            }

                            Helper.WriteToLogFile("GetContacts ---6::" + inviteOtherCollContactArray.Length, LoggingLevel.Trace, null, false);
                        }

                    }

                    // Rows are merged with OfflineContact rows ahead of available ones and
                    // InviteOtherGroup rows ahead of invited ones, the layout
                    // RefreshOutlookContatcts inserts into; merging into an empty table takes its
                    // columns from the first table merged.
                    DataTable Outlookcontacts_active = null;
                    Outlookcontacts_active = new DataTable();

                    // Each merge has its own catch, so a table that fails to merge is logged and
                    // skipped while the others are still added.
                    if (inactiveCol != null)
                    {
                        try
                        {
                            Outlookcontacts_active.Merge(inactiveCol);

                        }
                        catch (Exception ex)
                        {

                            Helper.WriteToLogFile("InviteColleague Outlookcontacts1.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Info);

                        }
                    }
                    if (activeCol != null)
                    {
                        try
                        {
                            Outlookcontacts_active.Merge(activeCol);

                        }

                        catch (Exception ex)
                        {

                            Helper.WriteToLogFile("InviteColleague Outlookcontacts2.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Info);

                        }
                    }
                    if (inviteOtherCollCol != null)
                    {
                        try
                        {
                            Outlookcontacts_active.Merge(inviteOtherCollCol);

                        }

                        catch (Exception ex)
                        {

                            Helper.WriteToLogFile("InviteColleague Outlookcontacts3.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Info);

                        }
                    }
                    if (InvitecollCol != null)
                    {
                        try
                        {
                            Outlookcontacts_active.Merge(InvitecollCol);

                        }

                        catch (Exception ex)
                        {

                            Helper.WriteToLogFile("InviteColleague Outlookcontacts4.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Info);

                        }
                    }

                    // An empty result becomes null, so callers need test only one condition.
                    if (Outlookcontacts_active.Rows.Count <= 0)
                    {
                        Outlookcontacts_active = null;
                    }

                    return Outlookcontacts_active;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetOutlookContacts Ex_" + ex.Message.ToString(), LoggingLevel.Info);
                return null;

            }

        }

        /// <summary>
        /// Runs RefreshContatcs on a thread-pool thread through the delegate's BeginInvoke, so the
        /// constructor returns without waiting; no EndInvoke is called, and RefreshContatcs catches
        /// its own exceptions.
        /// </summary>
        private void ShowContacts()
        {
            try
            {
                DoWorkDelegate deleg = new DoWorkDelegate(RefreshContatcs);
                deleg.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email ShowContacts" + ex.Message, LoggingLevel.Info);
            }

        }


        /// <summary>
        /// Runs one refresh unless another is in progress; the guard checks
        /// chatColleagueMasterList, while the refresh itself reads chatOutlookColleagueMasterList.
        /// </summary>
        public void RefreshContatcs()
        {

            try
            {
                if (inviteColleagues_Email.MainControl.chatColleaguesListControl != null && inviteColleagues_Email.MainControl.chatColleaguesListControl.chatColleagueMasterList != null && !ISOutlookRefreshflag)
                {

                    ISOutlookRefreshflag = true;
                    RefreshOutlookContatcts();
                    // RefreshOutlookContatcts catches its own exceptions, so the flag is cleared
                    // after every run.
                    ISOutlookRefreshflag = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshContatcs Ex_" + ex.Message.ToString(), LoggingLevel.Info);

            }

        }

        /// <summary>
        /// Merges the Outlook contacts now held by the list control into Outlookcontacts, then
        /// rebuilds both list views on the UI thread; it runs on a pool thread when started by
        /// ShowContacts and on the caller's thread when started by Google_Click.
        /// </summary>
        public void RefreshOutlookContatcts()
        {



            try
            {
                Helper.WriteToLogFile("RefreshOutlookContatcts ---1", LoggingLevel.Info, null, false);
                System.Data.DataTable Outlookcontacts_refresh = GetContacts(Outlookquery, inviteColleagues_Email.MainControl.chatColleaguesListControl.chatOutlookColleagueMasterList);

                if (Outlookcontacts_refresh != null)
                {

                    if (Outlookcontacts == null)
                    {
                        // On the first run the table starts empty with the refresh table's
                        // columns, so every row below counts as new.
                        Outlookcontacts = Outlookcontacts_refresh.Clone();
                    }

                    System.Data.DataTable Tempcontacts = Outlookcontacts_refresh.Clone();
                    System.Data.DataTable ListboxDataTable = null;
                    MainFrame.UpdateDelegate UpdateDataReference = null;

                    for (int i = 0; i < Outlookcontacts_refresh.Rows.Count; i++)
                    {
                        // Sets the photo and placeholder visibility columns on the source row
                        // before it is copied.
                        DisplayPlaceHolder(Outlookcontacts_refresh.Rows[i]);

                        // The signed-in user's own entry, matched on chatEmailID against the
                        // site's UserID without regard to case, is never added.
                        if (Outlookcontacts_refresh.Rows[i]["chatEmailID"] != null && Outlookcontacts_refresh.Rows[i]["chatEmailID"].ToString().ToLower() != inviteColleagues_Email.MainControl.CurrentSite.UserID.ToLower())
                        {
                            string EmailId = Outlookcontacts_refresh.Rows[i]["chatEmailID"].ToString();
                            System.Data.DataRow[] filter = Outlookcontacts.Select("chatEmailID = '" + EmailId.Replace("'", "''") + "'");
                            if (filter.Length == 0)
                            {
                                Tempcontacts.Rows.Add(Outlookcontacts_refresh.Rows[i].ItemArray);

                                DataRow newRow = Outlookcontacts.NewRow();
                                newRow.ItemArray = Outlookcontacts_refresh.Rows[i].ItemArray;

                                // Available contacts go into the same-domain group: a header is
                                // added at position 0 when no OfflineContact row exists, and the
                                // contact is inserted at index 1, right below it.
                                if (Outlookcontacts_refresh.Rows[i]["chatPresenceType"].ToString() == ((int)Radical.eHeaderpresenceType.AvailableContact).ToString())
                                {
                                    System.Data.DataRow[] InactiveFilter = Outlookcontacts.Select("chatPresenceType = '" + (int)Radical.eHeaderpresenceType.OfflineContact + "'");
                                    if (InactiveFilter.Length == 0)
                                    {
                                        inviteColleagues_Email.MainControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(Outlookcontacts, inviteColleagues_Email.MainControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                    }
                                    Outlookcontacts.Rows.InsertAt(newRow, 1);
                                    if (UpdateDataReference == null)
                                        UpdateDataReference = delegate()
                                        {
                                            if (ListboxDataTable != null)
                                            {
                                                DataRow dr1 = ListboxDataTable.NewRow();
                                                dr1.ItemArray = Outlookcontacts_refresh.Rows[i].ItemArray;

                                                DataRow[] FifthFilter = ListboxDataTable.Select("chatPresenceType = '" + (int)Radical.eHeaderpresenceType.OfflineContact + "'");

                                                if (FifthFilter.Length == 0)
                                                {
                                                    inviteColleagues_Email.MainControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(ListboxDataTable, inviteColleagues_Email.MainControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                                }
                                                ListboxDataTable.Rows.InsertAt(dr1, 1);
                                            }
                                        };
                                    // Invoke runs the delegate on the UI thread and waits for it
                                    // to finish; the delegate is built once and reused for later
                                    // rows.
                                    this.Dispatcher.Invoke(UpdateDataReference);
                                }
                                else
                                {
                                    // Other contacts are appended at the end, after the
                                    // other-group header is added once when no InviteOtherGroup
                                    // row is present.
                                    System.Data.DataRow[] filterVacant = Outlookcontacts.Select("chatPresenceType = '" + (int)Radical.eHeaderpresenceType.InviteOtherGroup + "'");
                                    if (filterVacant.Length == 0)
                                    {
                                        inviteColleagues_Email.MainControl.chatColleaguesListControl.AddoutlookOthergroupheader(Outlookcontacts);
                                    }
                                    Outlookcontacts.Rows.Add(newRow);

                                }

                            }
                        }

                    }
                    // The split and binding touch WPF controls, so they are posted to the UI
                    // thread without waiting; the panel swap also hides the progress bar shown by
                    // the constructor.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        System.Data.DataTable table = GetContacts_MyDomain(Outlookcontacts);
                        ShowMyContactDomain(table);
                        ShowMyContactOther(tableAllOtherContact);
                        brdContact.Visibility = Visibility.Visible;
                        txtSelectContact.Visibility = Visibility.Visible;
                        Google.Visibility = Visibility.Collapsed;
                        Progressbar.Visibility = Visibility.Collapsed;
                    }));




                }

                else
                {
                    // No Outlook contacts were available, so the failure timer, if assigned, is
                    // started on the UI thread.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        if (OutlookSuccessFailedTimer != null)
                        {
                            OutlookSuccessFailedTimer.Start();
                        }


                    }));


                }


            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkeidnDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.Info);

            }


        }

        /// <summary>
        /// Posts the text and grid visibility to the UI thread, so background code can call it
        /// without waiting.
        /// </summary>
        public void VisibleRefreshAlert(Grid RefreshGrid, TextBlock txtmessageblock, string Title)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                txtmessageblock.Text = Title;
                RefreshGrid.Visibility = Visibility.Visible;




            }));


        }

        /// <summary>
        /// manage placeholder profle for each user.
        /// </summary>
        /// <param name="dataRow">each user dattable row</param>
        private void DisplayPlaceHolder(System.Data.DataRow dataRow)
        {
            // initially set placeholder grid visible
            dataRow["gridProfilePlaceHolderVisibility"] = "Visible";
            dataRow["gridProfileImageVisibility"] = "Collapsed";

            //if a profile image is set then show it instead of the placeholder
            if (!String.IsNullOrEmpty(dataRow["chatPhoto"].ToString()) && (!dataRow["chatphoto"].ToString().Equals("pack://application:,,,/Resources/UserControl/chat_defaultuser.png")))
            {
                // set profile image grid visible
                dataRow["gridProfileImageVisibility"] = "Visible";

                // set placeholder grid collapsed
                dataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Starts an Outlook fetch in the list control, then at once runs a synchronous refresh on
        /// the caller's thread against whatever the master list holds at that moment; contacts
        /// arriving later reach the lists through chatColleaguesListControl_CustomChatTeamCompleted
        /// while Outlookcontacts is still null.
        /// </summary>
        private void Google_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (inviteColleagues_Email.MainControl.chatColleaguesListControl != null && inviteColleagues_Email.MainControl.chatColleaguesListControl.chatColleagueMasterList != null && !ISOutlookRefreshflag)
                {
                    ISOutlookRefreshflag = true;
                    inviteColleagues_Email.MainControl.chatColleaguesListControl.autoFetchContact_Outlook = true;
                    inviteColleagues_Email.MainControl.chatColleaguesListControl.fetchOutlookContactsFromInviteScreen = true;
                    inviteColleagues_Email.MainControl.chatColleaguesListControl.StartFetchOutllokContactThread();

                    RefreshOutlookContatcts();

                    ISOutlookRefreshflag = false;
                }


            }
            catch (Exception ex)
            {
                // Clears the guard so a later click can try again after a failure raised by the
                // list control.
                ISOutlookRefreshflag = false;
                Helper.WriteToLogFile("Google_Click Ex_" + ex.Message.ToString(), LoggingLevel.Info);

            }



        }

        private void lnkViewOutlook_Click(object sender, RoutedEventArgs e)
        {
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
        /// Ids are read from the list views on the UI thread before the network call is handed to a
        /// thread-pool thread; the window stays disabled until the response handler or the failure
        /// path calls UnBlockUI.
        /// </summary>
        private void btnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            BlockUI();

            string EmailIDs = GetEmails();

            DoWorkOneArgDelegate deleg = new DoWorkOneArgDelegate(CallInvitecollService);
            deleg.BeginInvoke(EmailIDs, null, null);
        }

        /// <summary>
        /// Posts the id list to the site's users endpoint. The response arrives through
        /// OnSendFenroDorInvitationResponseResponse, which is subscribed before the call is made.
        /// </summary>
        public  void CallInvitecollService(string EmailIDs)
        {
            try
            {
                
                FenroDorJsonConnector mangoConnector = new FenroDorJsonConnector(inviteColleagues_Email.MainControl.CurrentSite.URL);

                mangoConnector.FormName = "AddAccount";

                // Subscribed before sendFenroDorInvitation so the response event cannot be missed;
                // the handler removes this subscription.
                lstrInviteUserJSON = string.Empty;
                mangoConnector.SendFenroDorInvitationResponseEvent += new FenroDorJsonConnector.NotifySendFenroDorInvitationResponseEvent(OnSendFenroDorInvitationResponseResponse);
                lstrInviteUserJSON = mangoConnector.sendFenroDorInvitation(inviteColleagues_Email.MainControl.CurrentSite.URL + "/api/users.json", EmailIDs, "", false);
                string category = "Invitations";
                string action = "Invitations Sent Outlook";
                // The event label counts comma-separated entries, so two quoted ids give "Count :
                // 2".
                string label = "Count : " + EmailIDs.Split(',').GetLength(0);
                GoogleAnalyticsLogger.LogEvent(category, action, label);

            }
            
            catch (Exception ex)
            {
                // Marks the attempt as failed and re-enables the window through the dispatcher,
                // since this method runs on a pool thread.
                lstrInviteUserJSON = "#error";
                Helper.WriteToLogFile("CallInvitecollService Ex_" + ex.Message.ToString(), LoggingLevel.Info);
                this.Dispatcher.BeginInvoke((Action)(() => UnBlockUI()));
            }
        }

        /// <summary>
        /// Used to start doLogout on a pool thread through BeginInvoke.
        /// </summary>
        delegate void UpdateNotificationUIDelegate();

        
        /// <summary>
        /// Handles the invitation response on the UI thread at Background priority. An error that
        /// checkDomainSuspendedOrUserDeActivated flags closes the window, starts the logout and
        /// shows the error. Otherwise any error message is kept in lstrInviteUserJSON with #error
        /// appended, any success message is shown, the colleague list is refreshed and the window
        /// closes.
        /// </summary>
        private void OnSendFenroDorInvitationResponseResponse(object sender)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                UnBlockUI();
                SoldaFen request = (SoldaFen)sender;
                // Removing a freshly created delegate works because delegates with the same target
                // and method compare equal.
                request.mobjConnector.SendFenroDorInvitationResponseEvent -= new FenroDorJsonConnector.NotifySendFenroDorInvitationResponseEvent(OnSendFenroDorInvitationResponseResponse);
                lstrInviteUserJSON = request.requestData.strResponse;

                if (lstrInviteUserJSON != string.Empty)
                {
                    if (request.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON).Tables["error"] != null)
                    {
                        // Only a true result from checkDomainSuspendedOrUserDeActivated takes the
                        // logout path and skips the rest of this handler.
                        var tempDataSet = request.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                        bool isActiveUser = inviteColleagues_Email.MainControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (isActiveUser)
                        {

                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                Close();

                                // doLogout runs on a pool thread while the error message is shown
                                // over the main application window.
                                UpdateNotificationUIDelegate objUpdateNotification = new UpdateNotificationUIDelegate(inviteColleagues_Email.MainControl.footerUserControl.doLogout);
                                objUpdateNotification.BeginInvoke(null, null);
                                string errorMessage = inviteColleagues_Email.MainControl.getErrorMessageString(tempDataSet);
                                ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows", "OK", "Error", inviteColleagues_Email.MainControl.mainApplicationWindowObject, string.Empty);
                            }));
                            return;
                        }

                    }
                }
                // The response is parsed again here, including after an error that did not trigger
                // logout, so the error table's message can be folded into lstrInviteUserJSON.
                var mainDataSet = request.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                if (mainDataSet != null && mainDataSet.Tables.Contains("error"))
                {
                    var errorTable = mainDataSet.Tables["error"];
                    // Only the first error row's message is used; an empty message leaves the
                    // response text unchanged.
                    string errorMessage = errorTable.Rows[0]["message"].ToString();
                    if (errorMessage != string.Empty)
                    {
                        lstrInviteUserJSON = errorMessage + "#error";
                    }
                }


                // A fresh connector parses the possibly rewritten text; when it has a success
                // table, that table's first message is shown with a green check mark.
                FenroDorJsonConnector OblFenroDorJsonConnector = new FenroDorJsonConnector(inviteColleagues_Email.MainControl.CurrentSite.URL);
                var dataSet = OblFenroDorJsonConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                if (dataSet.Tables.Contains("success"))
                {
                    string error = dataSet.Tables["success"].Rows[0]["message"].ToString();
                    ConnectorHelper.ShowMessage(error, "FenroDor for Windows", "OK", "GreenCheckMark", this);
                }
                request.nullifySoldaFenDataObject(request);

                Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---5", LoggingLevel.Info, null, false);
                // Triggers the main colleague list's refresh handler as if its refresh image had
                // been clicked, then closes this window.
                inviteColleagues_Email.MainControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                Close();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }


        /// <summary>
        /// One-argument delegate whose BeginInvoke hands CallInvitecollService and the id list to a
        /// pool thread.
        /// </summary>
        private delegate void DoWorkOneArgDelegate(string EmailIDs);

        private string GetEmails()
        {
            string Ids = string.Empty;
            try
            {
                DataTable tempDataTable;
                DataRow[] rows;
                tempDataTable = ((DataTable)colleagueGoogleListView_All.DataContext);
                // The other-domain list has no table when that section was hidden, so null is
                // treated as no rows.
                rows = tempDataTable != null ? tempDataTable.Select() : new DataRow[0];
                foreach (DataRow row in rows)
                {

                    if (row["chatWebURL"].ToString().ToUpper().Equals("TRUE"))
                    {
                        if (Ids == string.Empty)
                        {
                            Ids = "\"" + row["chatcolleagueid"] + "\"";
                        }
                        else
                        {
                            Ids = Ids + ",\"" + row["chatcolleagueid"] + "\"";
                        }
                    }
                }


                // The same-domain list has no such check; if its DataContext is null, Select
                // throws, the catch logs it and the ids gathered so far are returned.
                tempDataTable = ((DataTable)colleagueGoogleListView_Company.DataContext);
                rows = tempDataTable.Select();
                foreach (DataRow row in rows)
                {

                    if (row["chatWebURL"].ToString().ToUpper().Equals("TRUE"))
                    {
                        if (Ids == string.Empty)
                        {
                            Ids = "\"" + row["chatcolleagueid"] + "\"";
                        }
                        else
                        {
                            Ids = Ids + ",\"" + row["chatcolleagueid"] + "\"";
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("RefreshLinkeidnDownloadImages GetEmails" + ex.Message.ToString(), LoggingLevel.Info);
            }
            return Ids;

        }

        /// <summary>
        /// Raw response text of the last invitation request, or a message with #error appended
        /// after a failure.
        /// </summary>
        string lstrInviteUserJSON = string.Empty;
        /// <summary>
        /// Disables the whole window and swaps the send button for a progress bar while the request
        /// is in flight.
        /// </summary>
        private void BlockUI()
        {
            this.IsEnabled = false;
            btnEmailInvite.Visibility = Visibility.Hidden;
            ProgressBarsendInvite.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Undoes BlockUI; both the response handler and the failure path reach it on the UI
        /// thread.
        /// </summary>
        private void UnBlockUI()
        {
            this.IsEnabled = true;

            btnEmailInvite.Visibility = Visibility.Visible;
            ProgressBarsendInvite.Visibility = Visibility.Collapsed;
        }

        private void chkBoxsameoutlookItem_Checked(object sender, RoutedEventArgs e)
        {


        }

        private void chkBoxsameoutlookItem_Unchecked(object sender, RoutedEventArgs e)
        {


        }

        /// <summary>
        /// Ticking the heading checkbox writes "true" into chatWebURL on every row bound to the
        /// other-domain list, which is what GetEmails reads; unchecking writes "false".
        /// </summary>
        private void chkMyOtherContacts_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Data.DataTable tempDataTable;
                DataRow[] rows;
                tempDataTable = ((DataTable)colleagueGoogleListView_All.DataContext);
                rows = tempDataTable.Select();
                foreach (DataRow row in rows)
                {
                    row["chatWebURL"] = "true";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chkMyOtherContacts_Checked" + ex.Message, LoggingLevel.Info);
            }
        }

        private void chkMyOtherContacts_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Data.DataTable tempDataTable;
                DataRow[] rows;
                tempDataTable = ((DataTable)colleagueGoogleListView_All.DataContext);
                rows = tempDataTable.Select();
                foreach (DataRow row in rows)
                {
                    row["chatWebURL"] = "false";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chkMyOtherContacts_Unchecked" + ex.Message, LoggingLevel.Info);
            }
        }

        /// <summary>
        /// Same as the other-domain handlers, for the rows bound to the same-domain list.
        /// </summary>
        private void chkMyCompanyContacts_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Data.DataTable tempDataTable;
                DataRow[] rows;
                tempDataTable = ((DataTable)colleagueGoogleListView_Company.DataContext);
                rows = tempDataTable.Select();
                foreach (DataRow row in rows)
                {
                    row["chatWebURL"] = "true";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chkMyOtherContacts_Checked" + ex.Message, LoggingLevel.Info);
            }
        }

        private void chkMyCompanyContacts_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Data.DataTable tempDataTable;
                DataRow[] rows;
                tempDataTable = ((DataTable)colleagueGoogleListView_Company.DataContext);
                rows = tempDataTable.Select();
                foreach (DataRow row in rows)
                {
                    row["chatWebURL"] = "false";
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email chkMyOtherContacts_Unchecked" + ex.Message, LoggingLevel.Info);
            }
        }

        /// <summary>
        /// Closes this window before opening the Gmail variant modally with the same owner window;
        /// ShowDialog blocks until that window closes.
        /// </summary>
        private void lnkViewGmail_Click(object sender, RoutedEventArgs e)
        {
            Close();
            InviteColleagues_Gmail inviteColleagues_Gmail = new InviteColleagues_Gmail(inviteColleagues_Email);
            inviteColleagues_Gmail.ShowDialog();
        }
    }
}
