/*
 * Runs a compose window where the user picks an activity (update, question, private message or
 * poll) and an audience (followers or teams, or colleagues for private messages), writes text,
 * attaches files and posts it through a JSON connector. The constructor fills the activity and
 * audience combos and applies a preset; from then on the string field type records the current
 * mode, many handlers branch on it, and the two combo selection handlers rewrite it. Chosen teams
 * or colleagues become ComposeTeamControl chips placed in TeamWrapPanel ahead of its last item,
 * the search box, and they move out of and back into the TeamMembers or _colleagueaMembers lists
 * that feed the TeamSearch autocomplete. Server calls run on worker threads or tasks and bring
 * their results back through the Dispatcher; OnShareMessage handles the post response and closes
 * the window on success, and Dispose, run from Window_Closed, releases the lists and detaches
 * handlers.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SeldaTra;
using System.Collections.Specialized;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.ComponentModel;


namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for ComposeWindow.xaml
    /// </summary>
    public partial class ComposeWindow : Window, IDisposable
    {

        /// <summary>
        /// Reads the spell-check setting from the shared user configuration document; a setting
        /// that was never stored (null) counts as enabled, so spell checking is on by default.
        /// </summary>
        public bool IsSpellCheckEnabled
        {
            get
            {
                return SeldaTra.DocUserConfig.document.IsSpellCheckEnabled ?? true;
            }            
        }

        // Dependency Properties
        public static readonly DependencyProperty ContentAssistSourceProperty =
            DependencyProperty.Register("ContentAssistSource", typeof(List<TeamOrFollowerMember>), typeof(MainWindow),
            new UIPropertyMetadata(new List<TeamOrFollowerMember>()));

        /// <summary>
        /// ContentAssistSource and ContentAssistTriggers are dependency properties so bindings can
        /// read them; the constructor sets DataContext to the window itself,
        /// InitRichTextBoxIntellisenseTrigger adds '@' to the trigger list and
        /// InitRichTextBoxSource fills the source list.
        /// </summary>
        public static readonly DependencyProperty ContentAssistTriggersProperty =
            DependencyProperty.Register("ContentAssistTriggers", typeof(List<char>), typeof(MainWindow),
            new UIPropertyMetadata(new List<char>()));

        /// <summary>
        /// ID given to the extra "search on server" row that AddSerachOnServerButton appends to
        /// TeamMembers. SearchTeams lets this row through the filter for any typed text, and
        /// TeamSearch_DropDownClosing recognises it to start a server search instead of adding a
        /// team chip.
        /// </summary>
        private const string SearchOnServerButtonID = "9999999999";

        /// <summary>
        /// Signature of SearchServiceCall, so TeamSearch_Populating can start the colleague search
        /// on a thread-pool thread with BeginInvoke and keep typing responsive.
        /// </summary>
        private delegate void DoWorkOneArgDelegate(string EmailIDs);
        /// <summary>
        /// Wraps the footer control's doLogout so it can be started asynchronously with BeginInvoke
        /// after the server reports a suspended domain or a deactivated user.
        /// </summary>
        private delegate void UpdateNotificationUIDelegate();

        /// <summary>
        /// Current compose mode, such as "PRIVATEMESSAGE", "SHAREANUPDATE", "ASKAQUESTION",
        /// "CREATEAPOLL" or one of the MNU* values, which mean a team audience. Chip handling,
        /// placeholders, search and refreshes all branch on it, so any new mode has to be added to
        /// those comparisons.
        /// </summary>
        string type = string.Empty;
        /// <summary>
        /// In private-message mode, the colleague to preselect; CreateMembersControl turns the
        /// matching colleague into a chip and clears this field so it happens once. Team entry
        /// points move the value to teamIDSelected and clear it here.
        /// </summary>
        string id = string.Empty;
        string name = string.Empty;
        string image = string.Empty;
        /// <summary>
        /// "True"/"False" text telling whether the preselected colleague has only a default photo;
        /// it is passed to CreateMembersControl when that colleague has no chat conversation row.
        /// </summary>
        string hasDefaulPhoto = "False";
        /// <summary>
        /// Set to true once a team or colleague row becomes a list entry; SetTeamMemberCombo checks
        /// it afterwards to choose between the "Loading Teams.." label and the chip panel.
        /// </summary>
        bool IsChatCalliuguelistPresent = false;
        MainFrame MainFrameControl = null;
        /// <summary>
        /// Number of upload controls created; UploadedCount counts finished uploads.
        /// IsSharePostEnable keeps posting disabled while the two differ, e.g. 3 attached and 2
        /// uploaded.
        /// </summary>
        int AttachCount = 0;
        int UploadedCount = 0;
        /// <summary>
        /// Set by OnShareMessage right before Close after a successful post, so Window_Closing does
        /// not ask whether to discard the text.
        /// </summary>
        bool Issharesuccesfull = false;

        /// <summary>
        /// Collects every UC_TeamMemberControl built by AddTeamMemberControl, including those not
        /// added to the drop-down list.
        /// </summary>
        IList<UC_TeamMemberControl> _teamMemberControls = new List<UC_TeamMemberControl>();
        /// <summary>
        /// Items of the audience combo built by SetTeamCombo: ID "1" means followers, ID "2" means
        /// team.
        /// </summary>
        List<TeamOrFollowerMember> _teamFollowers = new List<TeamOrFollowerMember>();
        /// <summary>
        /// Items of the activity combo built by SetActivityCombo: IDs "1" update, "2" question, "3"
        /// private message, "4" poll, holding only the activities the site enables.
        /// </summary>
        List<TeamOrFollowerMember> _cmbActivity = new List<TeamOrFollowerMember>();
        /// <summary>
        /// Teams offered by the autocomplete in team modes. A team leaves this list while it is a
        /// chip and returns when the chip is removed; after SetTeamMemberCombo the search-on-server
        /// row is kept at the end.
        /// </summary>
        public List<TeamOrFollowerMember> TeamMembers = new List<TeamOrFollowerMember>();
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// Colleagues offered in private-message mode, kept unique by ID; filled from the
        /// conversation list, the cached colleague table and server search results.
        /// </summary>
        List<TeamOrFollowerMember> _colleagueaMembers = new List<TeamOrFollowerMember>();
        /// <summary>
        /// Items of the guest visibility combo built by SetGuestTeamCombo.
        /// </summary>
        List<TeamOrFollowerMember> _guestMembers = new List<TeamOrFollowerMember>();

        /// <summary>
        /// Visibility sent with team and private posts: "DEFAULT" lets guest users of the chosen
        /// teams see the post, "EMPLOYEE_ONLY" hides it from them. cmbTeamGuest_SelectionChanged
        /// sets it.
        /// </summary>
        string visibilityforTeam = "DEFAULT";
        /// <summary>
        /// Local colleague table used to skip server search hits that are already known.
        /// GetColluguesContacts creates it as a copy of the master table's columns, and
        /// SetSearchColleaguesList merges new rows into it.
        /// </summary>
        System.Data.DataTable colleaguesMasterDatatable;
        /// <summary>
        /// Worker thread that downloads photos for new search hits; ResetThread aborts it while it
        /// is still running.
        /// </summary>
        System.Threading.Thread lthrThread;
        /// <summary>
        /// Team to preselect when the window opens at a team entry point;
        /// startLoadingTeamListThread adds its chip after the teams load and then clears it.
        /// </summary>
        string teamIDSelected = string.Empty;
        BrushConverter bc = new BrushConverter();
        /// <summary>
        /// Activity ID chosen before the current one; cmbActivity_SelectionChanged uses it to
        /// notice leaving private message ("3") and reset the audience combo.
        /// </summary>
        string previousSelectedID = string.Empty;


        /// <summary>
        /// Opens the window for one entry point. type selects the preset applied in the switch
        /// below; id names the colleague to preselect for a private message or the team for MNU*
        /// types; name, image and phasDefaulPhoto are only used if that colleague has no chat
        /// conversation row. MainFrameControl must not be null, because CurrentSite is read in
        /// SetTeamCombo before any null check.
        /// </summary>
        public ComposeWindow(MainFrame MainFrameControl, string type = "", string id = "", string name = "", string image = "", string phasDefaulPhoto = "")
        {
            InitializeComponent();
            btnTeamList.imgDownArrowImg.Visibility = System.Windows.Visibility.Collapsed;
            this.MainFrameControl = MainFrameControl;
            this.id = id; this.image = image; this.name = name;
            hasDefaulPhoto = phasDefaulPhoto;
            // The audience combo is filled before the activity combo because selecting an activity
            // runs cmbActivity_SelectionChanged, which reads cmbTeamorfollower.SelectedItem
            // without checking it.
            SetTeamCombo();
            SetActivityCombo();
            radDefault.IsChecked = true;
            // The poll close date starts at today and the hour picker at the next full hour; both
            // stay disabled until chkEndDate is checked, and btnShareMessage_Click only reads them
            // when it is.
            DateTimePicker1.Text = System.DateTime.Now.ToShortDateString();
            setTimePicker();
            DateTimePicker1.IsEnabled = false;
            cmbTimePicker.IsEnabled = false;
            chkAllowPostComment.IsChecked = true;

            // Grey placeholder for custom poll choices; txtCustomOption_GotFocus clears it,
            // txtCustomOption_LostFocus restores it, and btnShareMessage_Click rejects it if it is
            // submitted unchanged.
            txtCustomOption.Text = "Choice 1, Choice 2, Choice 3, Choice 4, Choice 5, Choice 6, Choice 7, Choice 8, Choice 9, Choice 10";
            txtCustomOption.Foreground = Brushes.Gray;
            // The user type "G" marks a guest, as the guest name suffixes elsewhere show; only
            // non-guests get the guest visibility choices, and for guests the combo is hidden.
            if (MainFrameControl.CurrentSite.userType != "G")
            {
                SetGuestTeamCombo();
            }
            else{ cmbTeamGuest.Visibility = System.Windows.Visibility.Collapsed; }


            #region MainFrame event
            // The window listens for the frame's all-teams-loaded event and for colleague fetches
            // so it can fill its lists when data arrives after it opened; Dispose later detaches
            // the colleague handler.
            if (MainFrameControl != null)
            {
                this.MainFrameControl.ALLTeamCompleted += new MainFrame.ALLChatTeamCompletedHandler(MainFrameControl_ALLTeamCompleted);
            }
            if (MainFrameControl != null)
            {
                MainFrameControl.chatColleaguesListControl.ColleaguesFetched += ChatColleaguesListControlColleaguesFetched;
            }
            #endregion MainFrame event

            // Applies the entry-point preset. cmbActivity indexes depend on what SetActivityCombo
            // added: update always comes first, followed by question, private message and poll
            // only when the site enables each of them.
            switch (type)
            {
                case "PRIVATEMESSAGE":
                    {
                        ChatTextBox.Text = "Type your message here";
                        // Private message is at index 2 when questions are enabled (update,
                        // question, message) and at index 1 otherwise (update, message).
                        if (MainFrameControl.CurrentSite.domain_enable_question)
                        {
                            cmbActivity.SelectedIndex = 2;
                        }
                        else
                        {
                            cmbActivity.SelectedIndex = 1;
                        }

                        btnShareMessage.Content = "Send";
                        this.type = type;
                    } break;
                case "SHAREANUPDATE":
                    {
                        // For non-guests index 0 is the first audience entry: followers when the
                        // site enables status updates, otherwise team.
                        cmbActivity.SelectedIndex = 0;
                        ChatTextBox.Text = "What are you working on? Use @ to mention colleagues.";
                        if (MainFrameControl.CurrentSite.userType != "G")
                        {
                            cmbTeamorfollower.SelectedIndex = 0;
                            
                        }
                        this.type = type;
                        btnShareMessage.Content = "Share";
                    } break;
                case "ASKAQUESTION":
                    {
                        cmbActivity.SelectedIndex = 1;
                        ChatTextBox.Text = "What's your question?";
                        if (MainFrameControl.CurrentSite.userType != "G")
                        { cmbTeamorfollower.SelectedIndex = 0; }
                        this.type = type;
                        btnShareMessage.Content = "Ask";
                    } break;
                case "CREATEAPOLL":
                    {
                        // The poll index counts the optional entries before it: with questions and
                        // messages both enabled the list is update, question, message, poll, so
                        // index 3; with only one of the two it is 2; with neither it is 1.
                        if (MainFrameControl.CurrentSite.domain_enable_question && MainFrameControl.CurrentSite.domain_enable_messages)
                        {
                            cmbActivity.SelectedIndex = 3;
                        }
                        else if (!MainFrameControl.CurrentSite.domain_enable_question && MainFrameControl.CurrentSite.domain_enable_messages)
                        {
                            cmbActivity.SelectedIndex = 2;
                        }
                        else if (MainFrameControl.CurrentSite.domain_enable_question && !MainFrameControl.CurrentSite.domain_enable_messages)
                        {
                            cmbActivity.SelectedIndex = 2;
                        }
                        else if (!MainFrameControl.CurrentSite.domain_enable_question && !MainFrameControl.CurrentSite.domain_enable_messages)
                        {
                            cmbActivity.SelectedIndex = 1;
                        }

                        ChatCreatePollTextBox.Text = "What would you like to find out?";
                        if (MainFrameControl.CurrentSite.userType != "G")
                        { cmbTeamorfollower.SelectedIndex = 0; }
                        this.type = type;
                        btnShareMessage.Content = "Create";
                    } break;
                // At team entry points the incoming id is a team ID: it moves to teamIDSelected
                // for preselection after teams load, and id is cleared so CreateMembersControl
                // never treats it as a colleague.
                case "MNUUPDATETEAM":
                    {
                        teamIDSelected = id;
                        this.id = string.Empty;
                        cmbActivity.SelectedIndex = 0;
                        ChatTextBox.Text = "Write your update in team";

                        // Non-guests pick index 1, the team entry when followers is listed first;
                        // guests only have the team entry, at index 0. Choosing the team audience
                        // runs cmbTeamorfollower_SelectionChanged, which starts loading teams.
                        if (MainFrameControl.CurrentSite.userType != "G")
                        {
                            cmbTeamorfollower.SelectedIndex = 1;
                        }
                        else { cmbTeamorfollower.SelectedIndex = 0; }
                        this.type = type;

                    } break;

                case "MNUASKQUESTIONTOTEAM":
                    {
                        teamIDSelected = id;
                        this.id = string.Empty;
                        cmbActivity.SelectedIndex = 1;
                        ChatTextBox.Text = "What's your question?";

                        if (MainFrameControl.CurrentSite.userType != "G")
                        {
                            cmbTeamorfollower.SelectedIndex = 1;
                        }
                        else { cmbTeamorfollower.SelectedIndex = 0; }
                        this.type = type;
                    } break;
                case "MNUCREATEPOLLINTEAM":
                    {
                        teamIDSelected = id;
                        this.id = string.Empty;

                        if (MainFrameControl.CurrentSite.domain_enable_question && MainFrameControl.CurrentSite.domain_enable_messages)
                        {
                            cmbActivity.SelectedIndex = 3;
                        }
                        else if (!MainFrameControl.CurrentSite.domain_enable_question && MainFrameControl.CurrentSite.domain_enable_messages)
                        {
                            cmbActivity.SelectedIndex = 2;
                        }
                        else if (MainFrameControl.CurrentSite.domain_enable_question && !MainFrameControl.CurrentSite.domain_enable_messages)
                        {
                            cmbActivity.SelectedIndex = 2;
                        }
                        else if (!MainFrameControl.CurrentSite.domain_enable_question && !MainFrameControl.CurrentSite.domain_enable_messages)
                        {
                            cmbActivity.SelectedIndex = 1;
                        }

                        ChatCreatePollTextBox.Text = "What would you like to find out?";

                        if (MainFrameControl.CurrentSite.userType != "G")
                        {
                            cmbTeamorfollower.SelectedIndex = 1;
                        }
                        else { cmbTeamorfollower.SelectedIndex = 0; }
                        this.type = type;

                    } break;
            }

            // '@' is registered as the content-assist trigger before the background task fills the
            // mention list.
            InitRichTextBoxIntellisenseTrigger();
            // Both calls marshal their work onto the UI thread with Dispatcher.Invoke, so Task.Run
            // only keeps the constructor from waiting; the task is held until the UI thread is
            // free, and GetColleaguesList finishes before InitRichTextBoxSource copies its result.
            Action actionAutoComplete = () =>
                {
                    GetColleaguesList();
                    InitRichTextBoxSource();
                };

            System.Threading.Tasks.Task.Run(actionAutoComplete);

            // Lets bindings resolve ContentAssistSource and ContentAssistTriggers against this
            // window.
            DataContext = this;


        }

        /// <summary>
        /// Fills the hour combo with 24 labels whose index equals the hour of day ("12 AM" at 0,
        /// "12 PM" at 12) and preselects the next full hour.
        /// </summary>
        private void setTimePicker()
        {
            string[] ArrAllStr = { "12 AM", "01 AM", "02 AM", "03 AM", "04 AM", "05 AM", "06 AM", "07 AM", "08 AM", "09 AM", "10 AM", "11 AM", "12 PM", "01 PM", "02 PM", "03 PM", "04 PM", "05 PM", "06 PM", "07 PM", "08 PM", "09 PM", "10 PM", "11 PM" };
            cmbTimePicker.ItemsSource = ArrAllStr;
            int selectedTime = DateTime.Now.Hour;
            // Hour 23 wraps to index 0, "12 AM"; any other hour moves one ahead, e.g. at 14:20 the
            // hour 14 selects index 15, "03 PM".
            if (selectedTime >= 23)
            {
                selectedTime = 0;
            }
            else
            {
                selectedTime = selectedTime + 1;
            }
            cmbTimePicker.SelectedIndex = selectedTime;
        }

        //Update AutoComplete search
        private void ChatColleaguesListControlColleaguesFetched(object sender, string args)
        {
            // Rebuilds the mention list after the colleague list finishes fetching, but only when
            // MemberControls exists and is still empty, so a list already built is left alone. The
            // work runs through a task as in the constructor.
            if (MemberControls != null && !MemberControls.Any())
            {
                Action actionAutoComplete = () =>
                {
                    GetColleaguesList();
                    InitRichTextBoxSource();
                };

                System.Threading.Tasks.Task.Run(actionAutoComplete);
            }
        }

        #region MainFrameEvent

        void MainFrameControl_ALLTeamCompleted(object sender, EventArgs e)
        {
            // The event may come from another thread, so the work is posted to the Dispatcher.
            // Teams are loaded here only if none are loaded yet, so a repeated event does not
            // rebuild a list the user is choosing from.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    if (TeamMembers != null && TeamMembers.Count == 0)
                    {
                        SetTeamMemberCombo();
                        EnableTeamWrapPanel();
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("MainFrameControl_ALLTeamCompleted Ex::" + ex.Message, LoggingLevel.Error, null, false);
                }
            }));

        }

        #endregion MainFrameEvent

        /// <summary>
        /// Sets the team combo.
        /// </summary>
        public void SetTeamCombo()
        {
            // Builds the audience combo. Non-guests get followers (ID "1") only when the site
            // enables status updates, and then team (ID "2"); guests get team alone. Example: a
            // guest sees one entry, so index 0 is team, which the constructor relies on for MNU*
            // entry points.
            TeamOrFollowerMember item = new TeamOrFollowerMember();
            item.ID = "1";
            item.ImageFilePath = "pack://application:,,,/Resources/UserControl/Compose_Followers.png";
            item.Name = "To All My Followers";

            TeamOrFollowerMember item1 = new TeamOrFollowerMember();
            item1.ID = "2";
            item1.ImageFilePath = "pack://application:,,,/Resources/UserControl/Compose_TeamFull.png";
            item1.Name = "In Team";

            if (MainFrameControl.CurrentSite.userType != "G")
            {
                if (MainFrameControl.CurrentSite.enable_status_update)
                { _teamFollowers.Add(item); }
                _teamFollowers.Add(item1);
            }
            else
            {
                _teamFollowers.Add(item1);
            }

            cmbTeamorfollower.ItemsSource = _teamFollowers;
            cmbTeamorfollower.SelectedIndex = 0;
        }

        /// <summary>
        /// Sets the guest team combo.
        /// </summary>
        public void SetGuestTeamCombo()
        {

            // Two fixed choices of who may see a team post: ID "1" turns into visibility "DEFAULT"
            // and ID "2" into "EMPLOYEE_ONLY" in cmbTeamGuest_SelectionChanged. The first is
            // selected, so posts default to being visible to guests.
            TeamOrFollowerMember item = new TeamOrFollowerMember();
            item.ID = "1";
            item.ImageFilePath = "pack://application:,,,/Resources/UserControl/Compose_TeamFull.png";
            item.TeamType = "";
            item.Name = "All Team Members";

            TeamOrFollowerMember item1 = new TeamOrFollowerMember();
            item1.ID = "2";
            item1.ImageFilePath = "pack://application:,,,/Resources/UserControl/Compose_TeamGuest.png";
            item1.Name = "Network Users Only";
            item1.TeamType = "";

            _guestMembers.Add(item);
            _guestMembers.Add(item1);

            cmbTeamGuest.ItemsSource = _guestMembers;
            cmbTeamGuest.SelectedIndex = 0;
        }


        /// <summary>
        /// Sets the colleague member combo.
        /// </summary>
        public void SetColleagueMemberCombo()
        {

            // Fills the colleague autocomplete and drop-down from the frame's chat colleague
            // master table; nothing happens outside private-message mode. isValid turns false when
            // a colleague to preselect was passed in but has no 'chat' conversation row.
            if (MainFrameControl.chatColleaguesListControl != null
                                && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
            {
                bool isValid = true;
                if (type == "PRIVATEMESSAGE")
                {
                    if (id.Length > 0)
                    {
                        // Single quotes in the ID are doubled so the DataTable.Select filter stays
                        // well formed, e.g. O'Neil becomes 'O''Neil'.
                        DataRow[] drFilteredConver = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID=" + "'" + id.Replace("'", "''") + "'" + " and chatconversation_type='chat'");
                        if (drFilteredConver.Count() == 0)
                        {
                            isValid = false;
                        }
                    }

                    // Only one-to-one chat conversations are taken, sorted by screen name so the
                    // drop-down and the autocomplete list appear in alphabetical order.
                    DataRow[] draChatConversationList = MainFrameControl.chatColleaguesListControl.
                                                chatColleagueMasterList.Select("chatconversation_type='chat'", "chatScreenname ASC");

                    if (draChatConversationList != null && draChatConversationList.Length > 0)
                    {
                        // The list is emptied first, so calling this again after a mode change
                        // does not pile up duplicates in the drop-down.
                        _colleagueaMembers.Clear();
                        int itemCounter = 0;
                        btnTeamList.lbMemberList.Items.Clear();
                        for (int counter = 0; counter < draChatConversationList.Length; counter++)
                        {
                            try
                            {
                                IsChatCalliuguelistPresent = true;
                                EnableTeamWrapPanel();

                                // When the preselected colleague has no conversation row, an entry
                                // is built from the constructor's name and image.
                                // CreateMembersControl finds its ID equal to id, adds the chip and
                                // clears id, so this branch runs in the first iteration only.
                                if (!isValid && type == "PRIVATEMESSAGE" && id.Length > 0)
                                {
                                    itemCounter = CreateMembersControl(id, name, image, "FOLLOWERUSER", itemCounter, draChatConversationList.Length, hasDefaulPhoto, "Collapsed");
                                }

                                itemCounter = CreateMembersControl(draChatConversationList[counter]["chatColleagueID"].ToString(),
                                                                    draChatConversationList[counter]["chatScreenname"].ToString(),
                                                                    draChatConversationList[counter]["chatPhoto"].ToString(), 
                                                                    draChatConversationList[counter]["conv_sub_type"].ToString(), 
                                                                    itemCounter, 
                                                                    draChatConversationList.Length, 
                                                                    draChatConversationList[counter]["has_default_photo"].ToString(),
                                                                    draChatConversationList[counter]["gridProfileImageVisibility"].ToString());
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("SetTeamMemberCombo Ex4::" + ex.Message, LoggingLevel.Error, null, true);
                            }                        
                        }

                        // The source is set to null first so the autocomplete notices the rebuilt
                        // list.
                        if (_colleagueaMembers.Count > 0)
                        {
                            TeamSearch.ItemsSource = null;
                            TeamSearch.ItemsSource = _colleagueaMembers;
                        }
                    }
                    else
                    {
                        // No chat conversations: the drop-down button is disabled and its tooltip
                        // asks the user to type a name, using the site's singular profile label or
                        // "Colleague" when that label is empty.
                        btnTeamList.IsEnabled = false;
                        string strTitle = string.Empty;

                        if (MainFrameControl.CurrentSite != null && !string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_singular))
                        {
                            strTitle = MainFrameControl.CurrentSite.profile_label_singular;
                        }
                        else
                        {
                            strTitle = "Colleague";
                        }
                        imgTeamMembers.ToolTip =string.Format("You aren’t following anyone at this time. Please go ahead and start typing in a {0} name in the box.", strTitle) ;
                    }
                }
            }

            

            // Ends the loading state for private messages even when no rows were found, so the
            // chip panel and its icon show.
            if (lbltemfetching.Visibility == System.Windows.Visibility.Visible && type == "PRIVATEMESSAGE")
            {
                lbltemfetching.Visibility = System.Windows.Visibility.Collapsed;
                TeamWrapPanel.Visibility = System.Windows.Visibility.Visible;
                imgTeamMembers.Visibility = System.Windows.Visibility.Visible;
            }

        }

        /// <summary>
        /// Sets the team member combo.
        /// </summary>
        public void SetTeamMemberCombo()
        {
            // Rebuilds TeamMembers from the frame's team master table. Only rows whose chatType
            // equals the GroupChat conversation type become teams, each with placeholder or photo
            // data, a bitmap, its sub-type, a guest flag and a styled menu item. Nothing is read
            // when the frame reports that its team search failed.
            try
            {
                RefreshTeams.Visibility = System.Windows.Visibility.Collapsed;

                IsChatCalliuguelistPresent = false;
                if (MainFrameControl != null && MainFrameControl.chattEAMMasterList != null && !MainFrameControl.IsTeamSearchTeamFailed)
                {
                    DataRow[] drChatconversionlist = MainFrameControl.chattEAMMasterList.Select();
                    if (drChatconversionlist != null && drChatconversionlist.Length > 0)
                    {
                        imgTeamMembers.ToolTip = "Teams";
                        btnTeamList.ToolTip = "Teams";
                        // Cleared before refilling, because team events, server searches and
                        // refreshes all call this and would otherwise add the same teams again.
                        TeamMembers.Clear();
                        btnTeamList.lbMemberList.Items.Clear();
                        EnableTeamWrapPanel();
                        for (int counter = 0; counter < drChatconversionlist.Length; counter++)
                        {
                            try
                            {
                                if (drChatconversionlist[counter]["chatType"].ToString() == ((int)FenroDorAPI.ConversationType.GroupChat).ToString())
                                {
                                    IsChatCalliuguelistPresent = true;
                                    EnableTeamWrapPanel();
                                    TeamOrFollowerMember Teamemberitem = new TeamOrFollowerMember();
                                    Teamemberitem.ID = drChatconversionlist[counter]["chatColleagueID"].ToString();
                                    Teamemberitem.Name = drChatconversionlist[counter]["chatScreenname"].ToString();
                                    Teamemberitem.ImageFilePath = drChatconversionlist[counter]["chatPhoto"].ToString();
                                    Teamemberitem.HasDefaultPhoto = drChatconversionlist[counter]["has_default_photo"].ToString();
                                    // A placeholder is used when the row says the team has only a
                                    // default photo or its photo grid is collapsed; here the
                                    // colour and initials come from the row itself.
                                    if (Teamemberitem.HasDefaultPhoto.ToUpper() == "TRUE" || drChatconversionlist[counter]["gridProfileImageVisibility"].ToString().ToUpper() == "Collapsed".ToUpper())
                                    {
                                        setTeamMemberGridPlaceHolder(Teamemberitem, drChatconversionlist[counter]);
                                    }
                                    else
                                    {
                                        hideTeamMemberGridPlaceHolder(Teamemberitem);
                                    }
                                    // A photo that fails to load falls back to the default user
                                    // image instead of dropping the team.
                                    try
                                    {
                                        Teamemberitem.Imagebitmap = Helper.GetBitmapImage(Teamemberitem.ImageFilePath, UriKind.RelativeOrAbsolute);
                                    }
                                    catch (Exception exp)
                                    {
                                        Teamemberitem.Imagebitmap = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                                    }
                                    Teamemberitem.TeamType = drChatconversionlist[counter]["conv_sub_type"].ToString();
                                    // Convert.ToBoolean throws on DBNull or text other than
                                    // true/false; the surrounding catch logs it and the team is
                                    // left out.
                                    Teamemberitem.ISguestUserPresent = Convert.ToBoolean(drChatconversionlist[counter]["has_guest_users"]);

                                    TeamMembers.Add(Teamemberitem);

                                    MenuItem menuItem = new MenuItem();
                                    menuItem.DataContext = Teamemberitem;
                                    menuItem.Header = Teamemberitem.Name;
                                    menuItem.Icon = new Image { Source = Teamemberitem.Imagebitmap, Width=30, Height=30, Stretch = Stretch.UniformToFill };
                                    // Style by position among all rows of the table, not only the
                                    // team rows: with three or more rows the first is top, the
                                    // last bottom and the others middle; with two, top and bottom;
                                    // with one, single.
                                    if (drChatconversionlist.Length > 2)
                                    {
                                        if (counter == 0)
                                        {
                                            menuItem.Style = (Style)FindResource("SimpleTopMenuItem");
                                        }
                                        else if (counter == drChatconversionlist.Length - 1)
                                        {
                                            menuItem.Style = (Style)FindResource("SimpleBottomMenuItem");
                                        }
                                        else
                                        {
                                            menuItem.Style = (Style)FindResource("SimpleMenuItem");
                                        }
                                    }
                                    else if (drChatconversionlist.Length == 2)
                                    {
                                        if (counter == 0)
                                        {
                                            menuItem.Style = (Style)FindResource("SimpleTopMenuItem");
                                        }
                                        else
                                        {
                                            menuItem.Style = (Style)FindResource("SimpleBottomMenuItem");
                                        }
                                    }
                                    else if (drChatconversionlist.Length == 1)
                                    {
                                        menuItem.Style = (Style)FindResource("SimpleSingleMenuItem");
                                    }
                                    Teamemberitem.MenuItem = menuItem;
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("SetTeamMemberCombo" + ex.Message, LoggingLevel.Warn, null, true);
                            }
                        }
                        // The search-on-server row goes after the teams; TeamMembers is never
                        // empty after this, so the source and filter are always set below.
                        AddSerachOnServerButton();
                        if (TeamMembers.Count > 0)
                        {
                            SetTeamSearchItemSource();
                        }
                    }
                    else
                    {
                        btnTeamList.IsEnabled = false;
                        imgTeamMembers.ToolTip = "No Teams";
                    }
                }

                // No team was found: while the team search has not failed, the window shows
                // "Loading Teams.." and hides the chips until ALLTeamCompleted fills the list;
                // after a failure the sentinel row's progress bar is hidden and the list rebound
                // so the user can search the server.
                if (!IsChatCalliuguelistPresent)
                {
                    if (!MainFrameControl.IsTeamSearchTeamFailed)
                    {
                        lbltemfetching.Content = "Loading Teams..";
                        lbltemfetching.Visibility = System.Windows.Visibility.Visible;
                        TeamWrapPanel.Visibility = System.Windows.Visibility.Collapsed;
                        imgTeamMembers.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        TeamOrFollowerMember searchItem = TeamMembers.FirstOrDefault(obj => obj.ID == SearchOnServerButtonID);
                        if (searchItem != null)
                        {
                            searchItem.PogressBarSearchOnServerVisibility = "Collapsed";
                        }

                        // Already on the UI thread, so Dispatcher.Invoke runs the delegate at
                        // once.
                        Dispatcher.Invoke(new Action(() =>
                         {
                             //Reassigning the source refreshes the autocomplete list.
                             TeamSearch.ItemsSource = null;
                             TeamSearch.ItemsSource = TeamMembers;

                         }));
                    }
                }
            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("SetTeamMemberCombo Main Function ex " + ex.Message, LoggingLevel.Warn, null, true);
            }
        }

        public void SetTeamSearchItemSource()
        {
            try
            {
                // Rebinds TeamSearch to TeamMembers and installs SearchTeams as its filter;
                // removing the handler before adding it keeps one subscription however often this
                // runs.
                TeamSearch.ItemsSource = null;
                TeamSearch.ItemsSource = TeamMembers;
                TeamSearch.ItemFilter -= SearchTeams;
                TeamSearch.ItemFilter += SearchTeams;
            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("SetTeamSearchItemSource ex " + ex.Message, LoggingLevel.Warn, null, true);
            }
        }

        public void AddSerachOnServerButton()
        {
            // Builds the sentinel row: no name, a visible search button, collapsed normal content
            // and the default-photo flag so no image is loaded. Each call appends a new row, so
            // RemoveTeamControl removes the old one before calling, and SetTeamMemberCombo calls
            // it on a freshly cleared list.
            TeamOrFollowerMember Teamemberitem = new TeamOrFollowerMember();
            Teamemberitem.ID = SearchOnServerButtonID;
            Teamemberitem.Name = "";
            Teamemberitem.SearchonServerVisibility = "Visible";
            Teamemberitem.AutoSearchControl = "Collapsed";
            Teamemberitem.HasDefaultPhoto = "TRUE";
            TeamMembers.Add(Teamemberitem);
        }

        #region Team Search

        private bool SearchTeams(string search, object value)
        {
            // Team autocomplete filter: the sentinel row always passes (its ID starts with
            // SearchOnServerButtonID), so the search button shows for any text; other teams pass
            // on a case-insensitive substring match of the name, e.g. "mark" matches "Marketing".
            // Anything that is not a TeamOrFollowerMember is filtered out.
            TeamOrFollowerMember teamItem = value as TeamOrFollowerMember;
            if (teamItem != null)
            {
                string searchOnServerButtonId = SearchOnServerButtonID.ToLower();
                if (teamItem.ID.ToLower().StartsWith(searchOnServerButtonId))
                {
                    return true;
                }

                if (teamItem.Name.ToLower().Contains(search.ToLower()))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion Team Search

        /// <summary>
        /// Enables the team wrap panel.
        /// </summary>
        public void EnableTeamWrapPanel()
        {
            // Leaves the loading state by hiding the "Loading" label and showing the chip panel
            // and its icon.
            lbltemfetching.Visibility = System.Windows.Visibility.Collapsed;
            TeamWrapPanel.Visibility = System.Windows.Visibility.Visible;
            imgTeamMembers.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Removes the team control.
        /// </summary>
        /// <param name="Teamcontrol">The compose team control.</param>
        public void RemoveTeamControl(ComposeTeamControl Teamcontrol)
        {
            // Removes a chosen team or colleague chip and returns its item to the autocomplete
            // source so it can be chosen again. TeamWrapPanel keeps the search box as its last
            // item, so a count of 1 means no chips remain and the 30 pixels added for the first
            // chip are taken back.
            if (Teamcontrol != null)
            {
                TeamWrapPanel.Items.Remove(Teamcontrol);
                if (TeamWrapPanel.Items.Count == 1)
                {
                    setWindowHeight(-30);
                }

                // In team modes the sentinel is taken out, the team appended and a new sentinel
                // added, which keeps the search-on-server row last.
                if (type == "Update Team" || type == "MNUCREATEPOLLINTEAM" || type == "MNUASKQUESTIONTOTEAM" || type == "MNUUPDATETEAM")
                {
                    TeamOrFollowerMember teamItem = TeamMembers.FirstOrDefault(obj => obj.ID == SearchOnServerButtonID);

                    if (teamItem != null)
                    {
                        TeamMembers.Remove(teamItem);
                    }

                    TeamMembers.Add(Teamcontrol.DataContext as TeamOrFollowerMember);

                    AddSerachOnServerButton();

                    TeamSearch.ItemsSource = null;
                    TeamSearch.ItemsSource = TeamMembers;
                    TeamSearch.SelectedItem = null;
                }
                else if (type == "PRIVATEMESSAGE")
                {
                    _colleagueaMembers.Add(Teamcontrol.DataContext as TeamOrFollowerMember);
                    TeamSearch.ItemsSource = null;
                    TeamSearch.ItemsSource = _colleagueaMembers;
                    TeamSearch.SelectedItem = null;
                }
            }
            // Runs even for a null control so the share button and the guest banner follow the
            // chips that remain.
            IsSharePostEnable();
            IsguestmemberPresent();

        }

        /// <summary>
        /// Adds the team control.
        /// </summary>
        /// <param name="Teamselecteditem">The teamselecteditem.</param>
        public void AddTeamControl(TeamOrFollowerMember Teamselecteditem)
        {
            // Turns a chosen team or colleague into a chip. It is inserted just before the panel's
            // last item, the search box, so chips stay in the order chosen and the box stays at
            // the end.
            try
            {
                ComposeTeamControl ComposeTeamControl = new ComposeTeamControl();

                // Same placeholder rule as the list entries; the brush key is
                // "profilePlaceHolderGridColor" followed by the number Helper.getSumOfDigits
                // returns for the ID, e.g. a result of 6 selects profilePlaceHolderGridColor6.
                if (Teamselecteditem.HasDefaultPhoto.ToUpper() == "TRUE" || Teamselecteditem.gridProfileImageVisibility.ToUpper() == "Collapsed".ToUpper())
                {
                    ComposeTeamControl.gridProfileImage.Visibility = Visibility.Collapsed;
                    ComposeTeamControl.gridProfilePlaceHolder.Visibility = Visibility.Visible;

                    long valueForPlaceholderGridColor = Helper.getSumOfDigits(Teamselecteditem.ID);
                    ComposeTeamControl.gridProfilePlaceHolder.Background = (this.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(valueForPlaceholderGridColor)) as SolidColorBrush);
                    ComposeTeamControl.profilePlaceHolderName.Text = Teamselecteditem.profileName;
                }

                ComposeTeamControl.HorizontalAlignment = HorizontalAlignment.Left;
                ComposeTeamControl.VerticalAlignment = VerticalAlignment.Center;
                ComposeTeamControl.DataContext = Teamselecteditem;
                // Clicking the chip's close image runs imgClose_MouseLeftButtonUp, which finds the
                // chip through the image grid's Tag; Dispose detaches this handler again.
                ComposeTeamControl.imgCloseGrid.MouseLeftButtonUp += new MouseButtonEventHandler(imgClose_MouseLeftButtonUp);
                TeamWrapPanel.Items.Insert(TeamWrapPanel.Items.Count - 1, ComposeTeamControl);

                // The chosen item leaves the source list so it cannot be chosen twice, the typed
                // text is cleared and the source rebound to refresh the drop-down.
                if (type == "Update Team" || type == "MNUCREATEPOLLINTEAM" || type == "MNUASKQUESTIONTOTEAM" || type == "MNUUPDATETEAM")
                {
                    TeamMembers.Remove(Teamselecteditem);
                    TeamSearch.Text = "";
                    TeamSearch.ItemsSource = null;
                    TeamSearch.ItemsSource = TeamMembers;
                }
                else if (type == "PRIVATEMESSAGE")
                {
                    _colleagueaMembers.Remove(Teamselecteditem);
                    TeamSearch.Text = "";
                    TeamSearch.ItemsSource = null;
                    TeamSearch.ItemsSource = _colleagueaMembers;
                }

                IsguestmemberPresent();
                // A count of 2 right after inserting means this is the first chip, so the window
                // grows by 30 pixels, the amount RemoveTeamControl takes back.
                if (TeamWrapPanel.Items.Count == 2)
                {
                    setWindowHeight(30);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddTeamControl Ex::" + ex.Message, LoggingLevel.Warn, null, true);
            }
        }

        /// <summary>
        /// Resets the menu top bottom.
        /// </summary>
        public void ResetMenuTopBottom()
        {
            // Restyles the drop-down entries after removals so the first and last keep the top and
            // bottom styles and a lone entry gets the single style. Entries are cast to MenuItem.
            if (btnTeamList.lbMemberList.Items.Count >= 2)
            {
                var topMenuitem = btnTeamList.lbMemberList.Items[0] as MenuItem;
                topMenuitem.Style = (Style)this.FindResource("SimpleTopMenuItem");
                var menuItem = btnTeamList.lbMemberList.Items[btnTeamList.lbMemberList.Items.Count - 1] as MenuItem;
                menuItem.Style = (Style)this.FindResource("SimpleBottomMenuItem");
            }
            else if (btnTeamList.lbMemberList.Items.Count > 0)
            {
                var singleMenuitem = btnTeamList.lbMemberList.Items[0] as MenuItem;
                singleMenuitem.Style = (Style)this.FindResource("SimpleSingleMenuItem");
            }
        }

        /// <summary>
        /// Ises the guestmember present.
        /// </summary>
        public void IsguestmemberPresent()
        {
            // Shows the guest banner and the visibility combo when any chosen team has guest
            // users, and hides both when none has; items that are not chips, such as the search
            // box, are skipped.
            bool isGuest = false;
            string guestUserTeamName = string.Empty;
            for (int i = 0; i < TeamWrapPanel.Items.Count; i++)
            {
                ComposeTeamControl contcontrol = TeamWrapPanel.Items[i] as ComposeTeamControl;
                if (contcontrol != null)
                {
                    TeamOrFollowerMember obj = contcontrol.DataContext as TeamOrFollowerMember;
                    if (obj.ISguestUserPresent)
                    {
                        isGuest = true;
                        // Names build up with a trailing separator, e.g. "Sales, Ops, "; Trim and
                        // then Trim(',') turn that into "Sales, Ops".
                        guestUserTeamName += obj.Name + ", ";
                    }

                }
            }

            // This method does not show the banner or combo to guest users even when a chosen team
            // has guests.
            if (isGuest && MainFrameControl.CurrentSite.userType != "G")
            {
                guestUserTeamName = guestUserTeamName.Trim().Trim(',');
                tblkGuestUser.Text = string.Format("{0} has guest users.", guestUserTeamName);
                tblkGuestUser.ToolTip = string.Format("{0} has guest users.", guestUserTeamName);
                gridGuestUser.Visibility = System.Windows.Visibility.Visible;
                cmbTeamGuest.Visibility = System.Windows.Visibility.Visible;
            }

            if (!isGuest)
            {
                cmbTeamGuest.Visibility = System.Windows.Visibility.Collapsed;
                gridGuestUser.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets the default text auto complete.
        /// </summary>
        public void SetDefaultTextAutoComplete()
        {
            // Puts the grey placeholder back when no chip is chosen (only the search box remains)
            // and the drop-down is closed or an item is selected. Team modes get the team prompt,
            // private messages the colleague prompt.
            if (!TeamSearch.IsDropDownOpen || TeamSearch.SelectedItem != null)
            {
                if (TeamWrapPanel.Items.Count == 1)
                {
                    if (type == "Update Team" || type == "MNUCREATEPOLLINTEAM" || type == "MNUASKQUESTIONTOTEAM" || type == "MNUUPDATETEAM")
                    {
                        if (TeamWrapPanel.Items.Count == 1)
                        {
                            TeamSearch.Text = "Start typing in a project, group, department, opportunity name";
                            TeamSearch.Foreground = Brushes.Gray;
                        }
                    }
                    else if (type == "PRIVATEMESSAGE")
                    {
                        TeamSearch.Text = SeldaTra.Constants.STR_ENTER_COLLEAGUENAME;
                        TeamSearch.Foreground = Brushes.Gray;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the upload control.
        /// </summary>
        /// <param name="Filename">The filename.</param>
        public void CreteUploadControl(String Filename)
        {
            // Adds an upload control for one path. Paths that are not existing files, such as
            // dropped folders, are ignored, so AttachCount only counts real files.
            if (File.Exists(Filename))
            {
                UploadFilesorFolderList uploadFileorFolder = new UploadFilesorFolderList();
                uploadFileorFolder.Uploadsrcfilepath = Filename;
                UploadFilesControl uplodControl = new UploadFilesControl(MainFrameControl, uploadFileorFolder);
                if (uplodControl != null)
                {
                    uplodControl.Width = 300;
                    uplodControl.Margin = new Thickness(0, 5, 0, 0);
                    // AttachCount rises before IsSharePostEnable runs, so posting stays disabled
                    // until this file's upload finishes and uplodcontrol_UploadFileCompleted
                    // raises UploadedCount.
                    AttachCount++;
                    IsSharePostEnable();
                    uplodControl.CustomImageClicked += new UploadFilesControl.CustomImageClickedHandler(uplodcontrol_CustomImageClicked);
                    uplodControl.UploadFileCompleted += new UploadFilesControl.UploadFileCompletedHandler(uplodcontrol_UploadFileCompleted);
                    stkAttach.Children.Add(uplodControl);
                    // The first attachment grows the window by 90 pixels and draws the separating
                    // borders; uplodcontrol_CustomImageClicked undoes both when the last
                    // attachment is removed.
                    if (stkAttach.Children.Count == 1)
                    {
                        attachmentBorder.BorderThickness = new Thickness(0, 0.5, 0, 0);
                        setWindowHeight(90);
                        brdBottom.BorderThickness = new Thickness(0, 1, 0, 0);
                    }
                    else if (stkAttach.Children.Count == 0)
                    {
                        attachmentBorder.BorderThickness = new Thickness(0, 0, 0, 0);
                    }
                    // Keeps the newest attachment in view.
                    Singleuplodscroll.ScrollToBottom();
                }
            }
        }

        /// <summary>
        /// Determines whether [is share post enable].
        /// </summary>
        /// <returns><c>true</c> if [is share post enable]; otherwise, <c>false</c>.</returns>
        public bool IsSharePostEnable()
        {
            // Decides whether the post may be sent, sets btnShareMessage.IsEnabled to match and
            // returns the same answer. All attached files must have finished uploading, the text
            // must be neither empty nor a placeholder, and the audience must be complete. Polls
            // check ChatCreatePollTextBox; other activities check ChatTextBox.
            if (cmbActivity.SelectedItem == null) { return false; }

            string currentActivity = (cmbActivity.SelectedItem as TeamOrFollowerMember).ID;

            //polls are validated separately from updates, questions and private messages

            if (currentActivity == "4")
            {
                // Example: 2 files attached and 2 uploaded, a poll question typed and the team
                // audience with one chip (panel count 2) gives true; the same with no chip (count
                // 1) falls through and disables the button.
                if (UploadedCount == AttachCount && ChatCreatePollTextBox.Text != "What would you like to find out?" && ChatCreatePollTextBox.Text != "")
                {
                    // The team audience (ID "2") needs at least one chip besides the search box.
                    if (cmbTeamorfollower != null && cmbTeamorfollower.SelectedItem != null && (cmbTeamorfollower.SelectedItem as TeamOrFollowerMember).ID == "2")
                    {
                        //this is for team audience
                        if (TeamWrapPanel.Items.Count > 1)
                        {
                            btnShareMessage.IsEnabled = true;
                            return true;
                        }
                    }
                    else
                    {
                        // this is for followers or private message
                        if (btnShareMessage != null)
                        {
                            // Private messages need a chosen colleague; a followers post needs
                            // nothing more.
                            if (type == "PRIVATEMESSAGE")
                            {
                                if (TeamWrapPanel.Items.Count > 1)
                                {
                                    btnShareMessage.IsEnabled = true;
                                    return true;
                                }
                                else
                                {
                                    btnShareMessage.IsEnabled = false;
                                    return false;
                                }
                            }
                            else
                            {
                                btnShareMessage.IsEnabled = true;
                                return true;
                            }
                        }
                    }
                }
                // Reached whenever a condition fails, including a team audience without chips.
                if (btnShareMessage != null)
                {
                    btnShareMessage.IsEnabled = false;
                }
            }
            else
            {
                // The text must differ from each placeholder the window writes into ChatTextBox.
                if (UploadedCount == AttachCount && ChatTextBox.Text != "What are you working on? Use @ to mention colleagues." && ChatTextBox.Text != "Write your update in team" && ChatTextBox.Text != "Type your message here" && ChatTextBox.Text != "What's your question?" && ChatTextBox.Text != "")
                {
                    if (cmbTeamorfollower != null && cmbTeamorfollower.SelectedItem != null && (cmbTeamorfollower.SelectedItem as TeamOrFollowerMember).ID == "2")
                    {
                        //this is for team audience
                        if (TeamWrapPanel.Items.Count > 1)
                        {
                            btnShareMessage.IsEnabled = true;
                            return true;
                        }
                    }
                    else
                    {
                        // this is for followers or private message
                        if (btnShareMessage != null)
                        {
                            if (type == "PRIVATEMESSAGE")
                            {
                                if (TeamWrapPanel.Items.Count > 1)
                                {
                                    btnShareMessage.IsEnabled = true;
                                    return true;
                                }
                                else
                                {
                                    btnShareMessage.IsEnabled = false;
                                    return false;
                                }
                            }
                            else
                            {
                                btnShareMessage.IsEnabled = true;
                                return true;
                            }
                        }
                    }
                }
                if (btnShareMessage != null)
                {
                    btnShareMessage.IsEnabled = false;
                }
            }
            return false;

        }

        /// <summary>
        /// Gets the attachment I ds.
        /// </summary>
        /// <returns></returns>
        public string GetAttachmentIDs()
        {
            // Joins the IDs of attachments whose upload succeeded with commas, e.g. "a1,a2";
            // pending or failed uploads and empty IDs are left out, and no attachments give an
            // empty string.
            string AttchIds = string.Empty;
            foreach (UploadFilesControl attachControl in stkAttach.Children)
            {
                if (attachControl.IsSuccessed == "Success" && attachControl.AttachmentId != string.Empty)
                {
                    if (AttchIds == string.Empty)
                    {
                        AttchIds = attachControl.AttachmentId;
                    }
                    else
                    {
                        AttchIds = AttchIds + "," + attachControl.AttachmentId;
                    }
                }
            }
            return AttchIds;
        }

        /// <summary>
        /// Gets the team or group I ds.
        /// </summary>
        /// <returns></returns>
        public string GetTeamOrGroupIDs()
        {
            // Joins the IDs of the chosen chips in panel order with commas, e.g. "12,40"; the
            // search box and empty IDs are skipped. The result is the target list sent with team
            // and private posts.
            string TeamIds = string.Empty;
            for (int i = 0; i < TeamWrapPanel.Items.Count; i++)
            {
                ComposeTeamControl contcontrol = TeamWrapPanel.Items[i] as ComposeTeamControl;
                if (contcontrol != null)
                {
                    TeamOrFollowerMember obj = contcontrol.DataContext as TeamOrFollowerMember;
                    if (obj.ID != string.Empty)
                    {
                        if (TeamIds == string.Empty)
                        {
                            TeamIds = obj.ID;
                        }
                        else
                        {
                            TeamIds = TeamIds + "," + obj.ID;
                        }
                    }
                }
            }

            return TeamIds;
        }

        /// <summary>
        /// Focuses the autocompletebox.
        /// </summary>
        public void FocusAutocompletebox()
        {
            // The AutoCompleteBox template holds a TextBox part named "Text"; focusing it puts the
            // caret straight into the search box. Nothing happens when the part is not found.
            TextBox theTextBox = TeamSearch.Template.FindName("Text", TeamSearch) as TextBox;

            if (theTextBox != null)
            {
                theTextBox.Focus();
            }
        }

        public void Dispose()
        {
            // Disposes each TeamOrFollowerMember in the five member lists and sets those lists to
            // null, then detaches from the colleague list control.
            if (_teamFollowers != null)
            {
                foreach (TeamOrFollowerMember item in _teamFollowers)
                {
                    item.Dispose();
                }
                _teamFollowers.Clear();
                _teamFollowers = null;
            }

            if (_cmbActivity != null)
            {
                foreach (TeamOrFollowerMember item in _cmbActivity)
                {
                    item.Dispose();
                }
                _cmbActivity.Clear();
                _cmbActivity = null;
            }

            if (TeamMembers != null)
            {
                foreach (TeamOrFollowerMember item in TeamMembers)
                {
                    item.Dispose();
                }
                TeamMembers.Clear();
                TeamMembers = null;
            }

            if (_colleagueaMembers != null)
            {
                foreach (TeamOrFollowerMember item in _colleagueaMembers)
                {
                    item.Dispose();
                }
                _colleagueaMembers.Clear();
                _colleagueaMembers = null;
            }

            if (_guestMembers != null)
            {
                foreach (TeamOrFollowerMember item in _guestMembers)
                {
                    item.Dispose();
                }
                _guestMembers.Clear();
                _guestMembers = null;
            }

            if (MainFrameControl != null)
            {
                MainFrameControl.chatColleaguesListControl.ColleaguesFetched -= ChatColleaguesListControlColleaguesFetched;
            }

            // Clearing the item sources, detaching the chip close handlers and emptying the panel
            // are posted with BeginInvoke so they run on the UI thread after the current work.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {

                if (TeamSearch != null)
                {
                    TeamSearch.ItemsSource = null;
                }

                cmbTeamGuest.ItemsSource = null;
                cmbTeamorfollower.ItemsSource = null;
                cmbActivity.ItemsSource = null;

                // The close handlers are detached before Items.Clear, while the chips can still be
                // reached through the panel.
                foreach (object item in TeamWrapPanel.Items)
                {
                    if (item is ComposeTeamControl)
                    {
                        ComposeTeamControl ComposeTeamControl = item as ComposeTeamControl;
                        ComposeTeamControl.imgCloseGrid.MouseLeftButtonUp -= new MouseButtonEventHandler(imgClose_MouseLeftButtonUp);
                    }
                }

                if (TeamWrapPanel.Items != null && TeamWrapPanel.Items.Count > 0)
                {
                    TeamWrapPanel.Items.Clear();
                }
                TeamWrapPanel.ItemsSource = null;

            })
            );

        }

        #region AutoClompleteBox Control

        /// <summary>
        /// Handles the Loaded event of the TeamSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void TeamSearch_Loaded(object sender, RoutedEventArgs e)
        {

            // On load the mode's placeholder is shown; team wording only appears while no chip is
            // present. When no teams are loaded yet, the colleague list is filled, which only does
            // work in private-message mode.
            if (type == "PRIVATEMESSAGE")
            {
                TeamSearch.Text = Constants.STR_ENTER_COLLEAGUENAME;
            }
            else
            {
                if (TeamWrapPanel.Items.Count == 1)
                {
                    TeamSearch.Text = "Start typing in a project, group, department, opportunity name";
                }
            }

            if (TeamMembers.Count == 0)
            {
                SetColleagueMemberCombo();
            }

        }

        /// <summary>
        /// Handles the SelectionChanged event of the cmbTeamGuest control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void cmbTeamGuest_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ID "1" lets guest users see the post ("DEFAULT"); any other ID hides it from them
            // ("EMPLOYEE_ONLY"). btnShareMessage_Click sends this value with team and private
            // posts.
            if (cmbTeamGuest.ItemsSource != null && cmbTeamGuest.SelectedItem != null)
            {
                TeamOrFollowerMember teamMember = cmbTeamGuest.SelectedItem as TeamOrFollowerMember;
                if (teamMember.ID == "1")
                {
                    visibilityforTeam = "DEFAULT";
                    cmbTeamGuest.ToolTip = "This team has guest users. All team members including the guest users will be able to view this message." ;
                }
                else {
                    visibilityforTeam = "EMPLOYEE_ONLY";
                    cmbTeamGuest.ToolTip = "Guest users will not be able to view this message.";
                
                
                }
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the ChatTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.TextChangedEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-evaluates the share button on every text change.
            IsSharePostEnable();
        }

        /// <summary>
        /// Creates the members control.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="photo">The photo.</param>
        /// <param name="subtype">The subtype.</param>
        /// <param name="count">The count.</param>
        /// <param name="rowCount">The row count.</param>
        /// <returns></returns>
        private int CreateMembersControl(string id, string name, string photo, string subtype, int count, int rowCount, string phasDefaultPhoto, string gridProfileImageVisibility)
        {
            // Creates one colleague entry and returns count + 1, the position for the next row.
            // The entry joins _colleagueaMembers unless one with the same ID is already there, and
            // its menu item is styled by position with the same top, middle, bottom and single
            // scheme as the teams.
            TeamOrFollowerMember Teamemberitem = new TeamOrFollowerMember();
            Teamemberitem.ID = id;
            Teamemberitem.Name = name;
            Teamemberitem.ImageFilePath = photo;
            Teamemberitem.HasDefaultPhoto = phasDefaultPhoto;
            // No row is passed here, so the placeholder colour and initials are computed from the
            // ID and the name.
            if (Teamemberitem.HasDefaultPhoto.ToUpper() == "TRUE" || gridProfileImageVisibility.ToUpper() == "Collapsed".ToUpper())
            {
                setTeamMemberGridPlaceHolder(Teamemberitem);
            }
            else
            {
                hideTeamMemberGridPlaceHolder(Teamemberitem);
            }
            try
            {
                Teamemberitem.Imagebitmap = Helper.GetBitmapImage(Teamemberitem.ImageFilePath, UriKind.RelativeOrAbsolute);
            }
            catch (Exception exp)
            {
                Teamemberitem.Imagebitmap = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
            }
            Teamemberitem.TeamType = subtype;


            // Entries are unique by ID, so repeated fills and the extra preselected entry do not
            // add a colleague twice.
            var colleagueMember = _colleagueaMembers.FirstOrDefault(obj => obj.ID == id);
            if (colleagueMember == null)
            {
                _colleagueaMembers.Add(Teamemberitem);
            }

            MenuItem menuItem = new MenuItem();
            menuItem.DataContext = Teamemberitem;
            menuItem.Header = Teamemberitem.Name;
            menuItem.Icon = new Image { Source = Teamemberitem.Imagebitmap, Width = 30, Height = 30, Stretch = Stretch.UniformToFill };
            if (rowCount > 2)
            {
                if (count == 0)
                {
                    menuItem.Style = (Style)FindResource("SimpleTopMenuItem");
                }
                else if (count == rowCount - 1)
                {
                    menuItem.Style = (Style)FindResource("SimpleBottomMenuItem");
                }
                else
                {
                    menuItem.Style = (Style)FindResource("SimpleMenuItem");
                }
            }
            else if (rowCount == 2)
            {
                if (count == 0)
                {
                    menuItem.Style = (Style)FindResource("SimpleTopMenuItem");
                }
                else
                {
                    menuItem.Style = (Style)FindResource("SimpleBottomMenuItem");
                }
            }
            else if (rowCount == 1)
            {
                menuItem.Style = (Style)FindResource("SimpleSingleMenuItem");
            }
            Teamemberitem.MenuItem = menuItem;

            count++;

            // Preselection: the colleague matching the constructor's id becomes a chip, and
            // clearing id stops later rows or calls from adding it again.
            if (type == "PRIVATEMESSAGE" && this.id.Length > 0 && Teamemberitem.ID == this.id)
            {
                this.AddTeamControl(Teamemberitem);
                this.id = "";
            }

            return count;
        }

        /// <summary>
        /// Adds the team member control.
        /// </summary>
        /// <param name="Teamemberitem">The teamemberitem.</param>
        private void AddTeamMemberControl(TeamOrFollowerMember Teamemberitem, bool addToMemberList = true)
        {
            // Builds a UC_TeamMemberControl for one member and adds it to the drop-down list
            // unless addToMemberList is false. The photo comes from Helper.GetImagePath_FromTemp;
            // an empty path or the default-photo flag shows the placeholder instead.
            UC_TeamMemberControl teamMemberControl = new UC_TeamMemberControl();
            teamMemberControl.DataContext = Teamemberitem;
            teamMemberControl.txtTeamMember.Text = Teamemberitem.Name;
            teamMemberControl.txtTeamMember.Tag = Teamemberitem.ID;
            string documentpath = @"pack://application:,,,/Resources/UserControl/invite.png";

            documentpath = Helper.GetImagePath_FromTemp(Teamemberitem.ID);

            if (Teamemberitem.HasDefaultPhoto.ToUpper() == "TRUE" || documentpath == String.Empty)
            {
                teamMemberControl.gridProfileImage.Visibility = System.Windows.Visibility.Collapsed;
                teamMemberControl.gridProfilePlaceHolder.Visibility = System.Windows.Visibility.Visible;

                // The placeholder brush key is "profilePlaceHolderGridColor" plus the
                // getSumOfDigits result for the ID; with a real photo the key
                // "profilePlaceHolderGridColor0" is used and the initials stay empty.
                long valueForPlaceholderGridColor = Helper.getSumOfDigits(Teamemberitem.ID);
                teamMemberControl.gridProfilePlaceHolder.Background = (this.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(valueForPlaceholderGridColor)) as SolidColorBrush);
                teamMemberControl.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(Teamemberitem.Name, "chat");
            }
            else
            {
                teamMemberControl.gridProfileImage.Visibility = System.Windows.Visibility.Visible;
                teamMemberControl.gridProfilePlaceHolder.Visibility = System.Windows.Visibility.Collapsed;

                teamMemberControl.gridProfilePlaceHolder.Background = (this.FindResource("profilePlaceHolderGridColor0") as SolidColorBrush);
                teamMemberControl.profilePlaceHolderName.Text = string.Empty;
            }

            // Without a cached photo, and when loading fails, the default user image is shown.
            if (documentpath == null || documentpath == string.Empty)
            {
                documentpath = @"pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            }
            teamMemberControl.imgPresence.Visibility = System.Windows.Visibility.Collapsed;
            BitmapImage bmpImage = new BitmapImage();
            try
            {
                bmpImage = Helper.GetBitmapImage(documentpath, UriKind.RelativeOrAbsolute);
                teamMemberControl.imgTeamMember.Source = bmpImage;
            }
            catch (Exception exp)
            {
                bmpImage = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                teamMemberControl.imgTeamMember.Source = bmpImage;
            }

            // Detaching before attaching keeps one click subscription on the control.
            teamMemberControl.TeamMemberItemClicked -= this.teamMemberControl_TeamMemberItemClicked;
            teamMemberControl.TeamMemberItemClicked += new RoutedEventHandler(teamMemberControl_TeamMemberItemClicked);

            _teamMemberControls.Add(teamMemberControl);

            if (addToMemberList)
            {
                btnTeamList.lbMemberList.Items.Add(teamMemberControl);
            }
        }

        /// <summary>
        /// Handles the TeamMemberItemClicked event of the teamMemberControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void teamMemberControl_TeamMemberItemClicked(object sender, RoutedEventArgs e)
        {
            // Clicking a member in the drop-down makes it a chip and removes the entry from the
            // drop-down. The member is looked up by the ID kept in the Tag of the name text, in
            // the list for the current mode.
            if (sender is UC_TeamMemberControl)
            {
                UC_TeamMemberControl teamMemberControl = sender as UC_TeamMemberControl;


                if (type == "PRIVATEMESSAGE")
                {
                    var MemberListItem = _colleagueaMembers.FirstOrDefault(obj => (object)obj.ID == teamMemberControl.txtTeamMember.Tag);
                    if (MemberListItem != null)
                    {
                        AddTeamControl(MemberListItem);
                        btnTeamList.lbMemberList.Items.Remove(teamMemberControl);
                        IsSharePostEnable();
                    }
                }
                else if (type == "Update Team" || type == "MNUCREATEPOLLINTEAM" || type == "MNUASKQUESTIONTOTEAM" || type == "MNUUPDATETEAM")
                {
                    var MemberListItem = TeamMembers.FirstOrDefault(obj => (object)obj.ID == teamMemberControl.txtTeamMember.Tag);
                    if (MemberListItem != null)
                    {
                        AddTeamControl(MemberListItem);
                        btnTeamList.lbMemberList.Items.Remove(teamMemberControl);
                        IsSharePostEnable();
                    }
                }
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the cmbTeamorfollower control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void cmbTeamorfollower_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Applies the audience choice. All chips are cleared; team (ID "2") needs two typed
            // characters before suggestions, sets the team mode for the current activity and
            // starts loading teams; followers hides the team box and sets the follower mode. ID
            // "3" switches to private-message mode.
            if (cmbTeamorfollower.SelectedItem != null)
            {

                IsChatCalliuguelistPresent = false;

                RefreshTeams.Visibility = System.Windows.Visibility.Collapsed;
                TeamSearch.MinimumPrefixLength = 0;
                TeamOrFollowerMember selectedTeamMember = cmbTeamorfollower.SelectedItem as TeamOrFollowerMember;
                if (selectedTeamMember.ID == "3")
                {
                    IsguestmemberPresent(); ClearData(); brderTeam.Visibility = System.Windows.Visibility.Visible;
                    type = "PRIVATEMESSAGE";
                    TeamSearch.Text = Constants.STR_ENTER_COLLEAGUENAME;
                    TeamSearch.ItemsSource = _colleagueaMembers;


                    SetColleagueMemberCombo();
                    SetAutocompletebox();
                }
                else if (selectedTeamMember.ID == "2")
                {
                    // Team suggestions appear only after two typed characters; other choices reset
                    // the minimum to 0 above.
                    TeamSearch.MinimumPrefixLength = 2;
                    IsguestmemberPresent(); ClearData(); brderTeam.Visibility = System.Windows.Visibility.Visible;
                    if (TeamWrapPanel.Items.Count == 1)
                    {
                        TeamSearch.Text = "Start typing in a project, group, department, opportunity name";
                    }
                    TeamSearch.ItemsSource = TeamMembers;

                    // Activity IDs map to team modes: "1" update, "2" question, "4" poll; activity
                    // "3" leaves type as it is. With no activity selected "1" is assumed.
                    string currentActivity = "1";
                    if (cmbActivity.SelectedItem != null)
                    {
                        currentActivity = (cmbActivity.SelectedItem as TeamOrFollowerMember).ID;
                    }

                    if (currentActivity == "1")
                    {
                        type = "MNUUPDATETEAM";
                        ChatTextBox.Text = "Write your update in team";
                    }
                    else if (currentActivity == "2")
                    {
                        type = "MNUASKQUESTIONTOTEAM";
                    }
                    else if (currentActivity == "4")
                    {
                        type = "MNUCREATEPOLLINTEAM";
                    }
                    
                    // Teams are loaded slightly later on the UI thread, after this selection
                    // change has finished.
                    startLoadingTeamListThread();

                }
                else
                {
                    // Followers: chips are cleared, the guest choice and team box hidden, and the
                    // follower mode set from the current activity.
                    ClearData();
                    cmbTeamGuest.Visibility = System.Windows.Visibility.Collapsed;
                    brderTeam.Visibility = System.Windows.Visibility.Collapsed;

                    string currentActivity = "1";
                    if (cmbActivity.SelectedItem != null)
                    {
                        currentActivity = (cmbActivity.SelectedItem as TeamOrFollowerMember).ID;
                    }

                    if (currentActivity == "1")
                    {
                        type = "SHAREANUPDATE";
                        ChatTextBox.Text = "What are you working on? Use @ to mention colleagues.";
                    }
                    else if (currentActivity == "2")
                    {
                        type = "ASKAQUESTION";
                    }
                    else if (currentActivity == "4")
                    {
                        type = "CREATEAPOLL";
                    }

                }
            }
            // Runs even when nothing is selected, so the button state follows the combos.
            IsSharePostEnable();
        }

        /// <summary>
        /// Starts the loading team list thread.
        /// </summary>
        public void startLoadingTeamListThread()
        {
            // Starts a thread that waits 30 ms and then posts the team load to the Dispatcher at
            // Background priority, so it runs after pending UI work such as the current selection
            // change. The thread itself never touches controls.
            System.Threading.Thread loadTeamListThread = new System.Threading.Thread(
                 new System.Threading.ThreadStart(delegate()
                 {
                     System.Threading.Thread.Sleep(30);
                     Dispatcher.BeginInvoke(


                             new Action(() =>
                             {
                                 try
                                 {
                                    // type is read when the posted work runs, so switching away
                                    // from team mode in the meantime skips the load.
                                    if (type == "Update Team" || type == "MNUCREATEPOLLINTEAM" || type == "MNUASKQUESTIONTOTEAM" || type == "MNUUPDATETEAM")
                                    {
                                            // After a failed team search the list is fetched from
                                            // the server again rather than read from the frame's
                                            // table.
                                            if (MainFrameControl.IsTeamSearchTeamFailed)
                                            {
                                                RefreshTeamsFromServer();
                                            }
                                            else if (TeamMembers == null || TeamMembers.Count <= 0)
                                            {
                                                SetTeamMemberCombo();
                                                // Preselection for MNU* entry points: the
                                                // placeholder is cleared as on focus, the team
                                                // becomes a chip and its drop-down entry is removed.
                                                // teamIDSelected is cleared afterwards, so it is
                                                // used once whether or not the team was found.
                                                if (!string.IsNullOrEmpty(teamIDSelected))
                                                {
                                                    TeamSearch_GotFocus(null, null);
                                                    TeamOrFollowerMember TeamMemberItem = TeamMembers.FirstOrDefault(obj => obj.ID == teamIDSelected);

                                                    if (TeamMemberItem != null)
                                                    {
                                                        AddTeamControl(TeamMemberItem);

                                                        for (int i = 0; i < btnTeamList.lbMemberList.Items.Count; i++)
                                                        {
                                                            UC_TeamMemberControl tmpTeamMemberControl = btnTeamList.lbMemberList.Items[i] as UC_TeamMemberControl;
                                                            if (tmpTeamMemberControl != null && tmpTeamMemberControl.txtTeamMember.Tag == (object)teamIDSelected)
                                                            {
                                                                btnTeamList.lbMemberList.Items.RemoveAt(i);
                                                                break;
                                                            }
                                                        }

                                                        IsSharePostEnable();
                                                    }

                                                    teamIDSelected = string.Empty;

                                                }
                                            }
                                        }
                                 }
                                 catch (Exception ex)
                                 {
                                     Helper.WriteToLogFile("cmbTeamorfollower_SelectionChanged SetTeamMemberCombo Ex::" + ex.Message, LoggingLevel.Warn, null, true);
                                 }

                             }), System.Windows.Threading.DispatcherPriority.Background);
                 }));
            // STA apartment, as for the other worker threads in this window.
            loadTeamListThread.SetApartmentState(System.Threading.ApartmentState.STA);
            loadTeamListThread.Start();
        }

        /// <summary>
        /// Clears the data.
        /// </summary>
        private void ClearData()
        {
            // Removes every chip. After each removal the index starts again at 0 because
            // RemoveTeamControl shifts the remaining items; items that are not chips are passed
            // over, so the loop ends when only they remain.
            try
            {
                int counter = 0;
                while (counter < TeamWrapPanel.Items.Count)
                {
                    ComposeTeamControl item = TeamWrapPanel.Items[counter] as ComposeTeamControl;
                    if (item != null)
                    {
                        RemoveTeamControl(item);
                        counter = 0;
                    }
                    else
                    {
                        counter++;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Compose Windows --- ClearData", LoggingLevel.Warn, null, true);
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the imgClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void imgClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The close grid's Tag holds the chip it belongs to; after removing it the caret goes
            // back to the search box.
            Grid selectedgrid = sender as Grid;
            ComposeTeamControl SeltelectedControl = selectedgrid.Tag as ComposeTeamControl;
            RemoveTeamControl(SeltelectedControl);
            FocusAutocompletebox();
        }

        /// <summary>
        /// Handles the DropDownClosing event of the TeamSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.RoutedPropertyChangingEventArgs{System.Boolean}"/> instance containing the event data.</param>
        private void TeamSearch_DropDownClosing(object sender, RoutedPropertyChangingEventArgs<bool> e)
        {
            // Choosing an entry in the autocomplete makes it a chip when the drop-down closes and
            // removes the matching entry from the member drop-down, in the list for the current
            // mode.
            var selectedItem = TeamSearch.SelectedItem as TeamOrFollowerMember;
            if (TeamSearch.SelectedItem != null)
            {
                if (type == "PRIVATEMESSAGE")
                {
                    var MemberListItem = _colleagueaMembers.FirstOrDefault(obj => obj.ID == selectedItem.ID);
                    if (MemberListItem != null)
                    {
                        AddTeamControl(MemberListItem);
                        for (int i = 0; i < btnTeamList.lbMemberList.Items.Count; i++)
                        {
                            UC_TeamMemberControl tmpTeamMemberControl = btnTeamList.lbMemberList.Items[i] as UC_TeamMemberControl;
                            if (tmpTeamMemberControl != null && tmpTeamMemberControl.txtTeamMember.Tag == (object)selectedItem.ID)
                            {
                                btnTeamList.lbMemberList.Items.RemoveAt(i);
                            }
                        }
                        IsSharePostEnable();
                    }
                }
                else if (type == "Update Team" || type == "MNUCREATEPOLLINTEAM" || type == "MNUASKQUESTIONTOTEAM" || type == "MNUUPDATETEAM")
                {
                    // The search-on-server row never becomes a chip: its progress bar is shown,
                    // the drop-down stays open with the typed text and a server search starts;
                    // return skips the chip code below.
                    if (selectedItem.ID == SearchOnServerButtonID)
                    {
                        //Hide Search Text on Server button and show Progrss Indicator
                        TeamOrFollowerMember searchItem = TeamMembers.FirstOrDefault(obj => obj.ID == SearchOnServerButtonID);
                        if (searchItem != null)
                        {
                            searchItem.PogressBarSearchOnServerVisibility = "Visible";
                        }

                        Dispatcher.Invoke(new Action(() =>
                        {
                            //Reassigning the source refreshes the autocomplete list.
                            TeamSearch.ItemsSource = null;
                            TeamSearch.ItemsSource = TeamMembers;

                        }));
                        //reopen dropdown
                        TeamSearch.IsDropDownOpen = true;
                        //set search text
                        TeamSearch.Text = TeamSearch.SearchText;
                        // SetTeamMemberCombo later rebuilds TeamMembers from the server result and
                        // hides the progress bar again if no team came back.
                        SearchOnServerCall();
                        return;
                    }

                    var MemberListItem = TeamMembers.FirstOrDefault(obj => obj.ID == selectedItem.ID);
                    if (MemberListItem != null)
                    {
                        AddTeamControl(MemberListItem);
                        for (int i = 0; i < btnTeamList.lbMemberList.Items.Count; i++)
                        {
                            UC_TeamMemberControl tmpTeamMemberControl = btnTeamList.lbMemberList.Items[i] as UC_TeamMemberControl;
                            if (tmpTeamMemberControl != null && tmpTeamMemberControl.txtTeamMember.Tag == (object)selectedItem.ID)
                            {
                                btnTeamList.lbMemberList.Items.RemoveAt(i);
                                break;
                            }
                        }
                        IsSharePostEnable();
                    }
                }
            }
        }

        private void SearchOnServerCall()
        {
            // The search text is read here on the UI thread because the worker thread cannot read
            // WPF controls. GetTeams runs on the worker, then the team list is rebuilt through
            // Dispatcher.Invoke.
            string SearchText = TeamSearch.SearchText;
            //start thread for serach teams async
            System.Threading.Thread thrConversationList = new System.Threading.Thread(new System.Threading.ThreadStart(delegate ()
            {
                //make a call
                MainFrameControl.GetTeams(SearchText, true);

                //Get Teams from Master
                Dispatcher.Invoke(new Action(() =>
                {
                    SetTeamMemberCombo();
                }));
            }));
            thrConversationList.SetApartmentState(System.Threading.ApartmentState.STA);
            thrConversationList.Start();
        }
        


        private void RefreshTeams_Click(object sender, RoutedEventArgs e)
        {
            // Retry after a failed team load.
            RefreshTeamsFromServer();
        }


        public void RefreshTeamsFromServer()
        {
            // Shows the loading label, fetches all teams (empty search text) on a worker thread
            // and rebuilds the list on the UI thread, but only if the window is still in a team
            // mode when the fetch returns.
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    lbltemfetching.Content = "Loading Teams..";
                    RefreshTeams.Visibility = System.Windows.Visibility.Collapsed;
                }));

                System.Threading.Thread thrConversationList = new System.Threading.Thread(new System.Threading.ThreadStart(delegate ()
                {
                    //make a call
                    MainFrameControl.GetTeams("", false);

                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (type == "Update Team" || type == "MNUCREATEPOLLINTEAM" || type == "MNUASKQUESTIONTOTEAM" || type == "MNUUPDATETEAM")
                        {
                            SetTeamMemberCombo();
                        }
                    }));
                }));
                thrConversationList.SetApartmentState(System.Threading.ApartmentState.STA);
                thrConversationList.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshTeamsFromServer Ex::" + ex.Message, LoggingLevel.Warn, null, true);
            }
        
        }

        /// <summary>
        /// Handles the MembersList_Click event of the menu controls.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MembersList_Click(object sender, RoutedEventArgs e)
        {
            // Each drop-down menu item carries its member in DataContext; choosing one makes it a
            // chip.
            var item = e.OriginalSource as MenuItem;
            if (item != null)
            {
                var item1 = item.DataContext as TeamOrFollowerMember;
                if (item1 != null)
                {
                    AddTeamControl(item1);
                }
            }
            IsSharePostEnable();
        }

        /// <summary>
        /// Handles the GotFocus event of the TeamSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void TeamSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears either placeholder and switches to black text. Selecting the last item, the
            // search box, gives the arrow-key handling in TeamWrapPanel_PreviewKeyUp its starting
            // point.
            if (TeamSearch.Text == Constants.STR_ENTER_COLLEAGUENAME || TeamSearch.Text == "Start typing in a project, group, department, opportunity name")
            {
                TeamSearch.Text = "";
                TeamSearch.Foreground = Brushes.Black;
            }
            TeamWrapPanel.SelectedIndex = TeamWrapPanel.Items.Count - 1;
        }

        /// <summary>
        /// Handles the LostFocus event of the TeamSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void TeamSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            // Restores the placeholder when focus leaves the box and no chip is chosen.
            SetDefaultTextAutoComplete();
        }

        /// <summary>
        /// Handles the PreviewDrop event of the ChatTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_PreviewDrop(object sender, DragEventArgs e)
        {
            // A placeholder is cleared before a drop so the dropped text does not join it.
            if (ChatTextBox.Text == "What are you working on? Use @ to mention colleagues." || ChatTextBox.Text == "Write your update in team" || ChatTextBox.Text == "Type your message here" || ChatTextBox.Text == "What's your question?" || ChatTextBox.Text == "What would you like to find out?")
            {
                ChatTextBox.Text = "";
                ChatTextBox.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Handles the Drop event of the ChatTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_Drop(object sender, DragEventArgs e)
        {
            // If the drop left only whitespace, the placeholder for the current mode returns in
            // grey; unknown modes get the update prompt.
            if (ChatTextBox.Text.Trim() == "")
            {
                if (type == "PRIVATEMESSAGE")
                {
                    ChatTextBox.Text = "Type your message here";
                }
                else if (type == "SHAREANUPDATE")
                {
                    ChatTextBox.Text = "What are you working on? Use @ to mention colleagues.";
                }
                else if (type == "ASKAQUESTION")
                {
                    ChatTextBox.Text = "What's your question?";
                }
                else if (type == "CREATEAPOLL")
                {
                    ChatTextBox.Text = "What would you like to find out?";
                }
                else
                {
                    ChatTextBox.Text = "What are you working on? Use @ to mention colleagues.";
                }
                ChatTextBox.Foreground = Brushes.Gray;
            }
        }

        /// <summary>
        /// Handles the GotFocus event of the ChatTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Contains is used, so a placeholder with other text added is cleared as a whole. Undo
            // is switched on once the placeholder is gone.
            if (ChatTextBox.Text.Contains("What are you working on? Use @ to mention colleagues.") || ChatTextBox.Text.Contains("Write your update in team") || ChatTextBox.Text.Contains("Type your message here") || ChatTextBox.Text.Contains("What's your question?") || ChatTextBox.Text.Contains("What would you like to find out?"))
            {
                ChatTextBox.Clear();
                ChatTextBox.IsUndoEnabled = true;
                ChatTextBox.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Handles the LostFocus event of the ChatTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box blank brings back the mode's placeholder in grey; team modes get the
            // team wording, and unknown modes the update prompt.
            if (ChatTextBox.Text.Trim() == "")
            {
                if (type == "PRIVATEMESSAGE")
                {
                    ChatTextBox.Text = "Type your message here";
                }
                else if (type == "SHAREANUPDATE")
                {
                    ChatTextBox.Text = "What are you working on? Use @ to mention colleagues.";
                }
                else if (type == "MNUUPDATETEAM")
                {
                    ChatTextBox.Text = "Write your update in team";
                }
                else if (type == "ASKAQUESTION" || type == "MNUASKQUESTIONTOTEAM")
                {
                    ChatTextBox.Text = "What's your question?";
                }
                else if (type == "CREATEAPOLL" || type == "MNUCREATEPOLLINTEAM")
                {
                    ChatTextBox.Text = "What would you like to find out?";
                }
                else
                {
                    ChatTextBox.Text = "What are you working on? Use @ to mention colleagues.";
                }
                ChatTextBox.Foreground = Brushes.Gray;
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the imgAttachment control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void imgAttachment_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Before the file dialog opens, the account's document storage settings are checked:
            // if storage_location names the provider this check looks for and the user is not
            // logged into it, a login message is shown and nothing is attached.
            SeldaTra.AccountConfiguration AccountConfigObj = new AccountConfiguration(false);
            if (AccountConfigObj != null)
            {
                AccountDocument DocumentConfig = AccountConfigObj.GetDocumentDetails();
                if (DocumentConfig != null)
                {
                    if (DocumentConfig.storage_location.ToUpper() == "BOX" && DocumentConfig.user_logged_into_box.ToUpper() == "FALSE")
                    {
                        // Show the message 
                        ConnectorHelper.ShowMessage(Constants.LOGINBOX, "FenroDor for Windows", "OK", "Question", MainFrameControl.tabchatscreen, "", false, false);
                        return;
                    }
                }
            }
            // Several files can be chosen; the dialog result is compared by its enum name "OK",
            // and each file becomes an upload control.
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Multiselect = true;
            string result = openFileDialog.ShowDialog().ToString();
            if (result.Equals("OK"))
            {
                foreach (String file in openFileDialog.FileNames)
                {
                    CreteUploadControl(file);
                }
            }
        }

        /// <summary>
        /// Handles the Drop event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            // Same storage check as the attachment button, then the dropped files are read.
            SeldaTra.AccountConfiguration AccountConfigObj = new AccountConfiguration(false);
            if (AccountConfigObj != null)
            {
                AccountDocument DocumentConfig = AccountConfigObj.GetDocumentDetails();
                if (DocumentConfig != null)
                {
                    if (DocumentConfig.storage_location.ToUpper() == "BOX" && DocumentConfig.user_logged_into_box.ToUpper() == "FALSE")
                    {
                        // Show the message 
                        ConnectorHelper.ShowMessage(Constants.LOGINBOX, "FenroDor for Windows", "OK", "Question", MainFrameControl.tabchatscreen, "", false, false);
                        return;
                    }
                }
            }

            ReteriveDropData(e.Data);
        }

        /// <summary>
        /// Reterives the drop data.
        /// </summary>
        /// <param name="e">The e.</param>
        private void ReteriveDropData(IDataObject e)
        {
            // Only file drop lists are handled; each path goes through CreteUploadControl, which
            // ignores anything that is not an existing file.
            var dataObject = e as DataObject;

            if (dataObject.ContainsFileDropList())
            {
                var filedroplist = dataObject.GetFileDropList();
                StringBuilder Files = new StringBuilder();

                foreach (var item in filedroplist)
                {
                    string uploadfilepath = item.ToString();
                    CreteUploadControl(uploadfilepath);
                }
            }
        }

        /// <summary>
        /// Handles the KeyDownEvent event of the PreviewKeyDown control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void HandleKeyDownEvent(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Ctrl+V with files on the clipboard attaches each existing file. The event is not
                // marked handled, so the key press still reaches the focused control.
                if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {

                    if (System.Windows.Clipboard.ContainsFileDropList())
                    {
                        StringCollection strcol = System.Windows.Clipboard.GetFileDropList();
                        if (strcol != null)
                        {
                            foreach (var item in strcol)
                            {
                                string uploadfilepath = item.ToString();
                                if (File.Exists(uploadfilepath))
                                {
                                    CreteUploadControl(uploadfilepath);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("HandleKeyDownEvent Ex::" + ex.Message, LoggingLevel.Error, null, false);
            }
        }

        private void ChatTextBox_DragEnter(object sender, DragEventArgs e)
        {
            // Accepting every effect on drag enter lets files be dropped on the text box.
            e.Effects = DragDropEffects.All;
            e.Handled = true;
        }

        void uplodcontrol_UploadFileCompleted(object sender, EventArgs e)
        {
            // One more finished upload; once it equals AttachCount the share button can be
            // enabled.
            UploadedCount++;
            IsSharePostEnable();
        }

        void uplodcontrol_CustomImageClicked(object sender, EventArgs e)
        {
            // The upload control's remove image was clicked. Removing the last attachment takes
            // back the 90 pixels and borders added in CreteUploadControl.
            UploadFilesControl item = sender as UploadFilesControl;
            stkAttach.Children.Remove(item);
            if (stkAttach.Children.Count == 0)
            {
                attachmentBorder.BorderThickness = new Thickness(0, 0, 0, 0);

                setWindowHeight(-90);
                brdBottom.BorderThickness = new Thickness(0, 0, 0, 0);
            }
            IsSharePostEnable();
        }

        /// <summary>
        /// Called when [share message come out of the service].
        /// </summary>
        /// <param name="sender">The sender.</param>
        public void OnShareMessage(Object sender)
        {
            // Response handler for the posts sent from btnShareMessage_Click, subscribed to the
            // connector's PostPrivateMessageResponseEvent. It runs on the Dispatcher at Background
            // priority. With no server error, a "feed" or "feeds" table means success and an
            // "error" table a message from the server; a server error gives a fixed message. On
            // failure the progress bar is hidden and the share button shown again so the user can
            // retry.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {

                try
                {
                    SoldaFen myRequest = (SoldaFen)sender;
                    // Detaching first keeps this handler from running again for the same
                    // connector.
                    myRequest.mobjConnector.PostPrivateMessageResponseEvent -= OnShareMessage;

                    string strJSON = myRequest.requestData.strResponse;
                    string strErr = myRequest.requestData.strServerError;

                    if (strErr == null || strErr == string.Empty)
                    {
                        System.Data.DataSet dsJsonData = myRequest.mobjConnector.GetDataSetFromJSON(strJSON);
                        //check session whether it expired.
                        if (dsJsonData != null)
                        {
                            // An error table goes through the frame's suspended-domain or
                            // deactivated-user check; when it matches, the window closes, logout
                            // starts asynchronously and the server's message is shown over the
                            // main window.
                            if (strJSON != string.Empty && myRequest.mobjConnector.GetDataSetFromJSON(strJSON).Tables["error"] != null)
                            {
                                DataSet tempDataSet = myRequest.mobjConnector.GetDataSetFromJSON(strJSON);
                                //if domain is suspended or user is deactivated then we need to logout and show a message
                                bool isDomainSuspendedORUserDeActivated = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                if (isDomainSuspendedORUserDeActivated)
                                {
                                    //we need to logout
                                    Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        Close();
                                        //call logout
                                        UpdateNotificationUIDelegate updateDelegate = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                        updateDelegate.BeginInvoke(null, null);
                                        //show a message
                                        string isDomainSuspendedORUserDeActivatedErrorMessage = MainFrameControl.getErrorMessageString(tempDataSet);
                                        ConnectorHelper.ShowMessage(isDomainSuspendedORUserDeActivatedErrorMessage, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false);
                                    }));
                                }
                            }
                            else if (dsJsonData.Tables.Contains("feed") || dsJsonData.Tables.Contains("feeds"))
                            {
                                //share message got posted.
                                SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                                btnShareMessage.Visibility = System.Windows.Visibility.Visible;

                                // Success: a minimised main window gets a tray balloon, otherwise
                                // the main frame shows its banner and starts the hide timer. The
                                // text follows the activity ID: "3" private message, "1" update,
                                // "2" question, anything else poll.
                                if (MainFrameControl.mainApplicationWindowObject.WindowState == WindowState.Minimized)
                                {
                                    if ((cmbActivity.SelectedItem as TeamOrFollowerMember).ID == "3")
                                    {
                                        MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(resBundle.GetString("CommonResourceBundle", "str_dortevan"), "Private message sent", Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                                    }
                                    else if ((cmbActivity.SelectedItem as TeamOrFollowerMember).ID == "1")
                                    {
                                        MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(resBundle.GetString("CommonResourceBundle", "str_dortevan"), "Update posted successfully", Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                                    }
                                    else if ((cmbActivity.SelectedItem as TeamOrFollowerMember).ID == "2")
                                    {
                                        MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(resBundle.GetString("CommonResourceBundle", "str_dortevan"), "Question posted successfully", Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                                    }
                                    else
                                    {
                                        MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(resBundle.GetString("CommonResourceBundle", "str_dortevan"), "Poll posted successfully", Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                                    }
                                }
                                else
                                {
                                    MainFrameControl.gridComposeMessage.Visibility = Visibility.Visible;
                                    if ((cmbActivity.SelectedItem as TeamOrFollowerMember).ID == "3")
                                    {
                                        MainFrameControl.txtcomposeMessage.Text = "Private message sent";
                                    }
                                    else if ((cmbActivity.SelectedItem as TeamOrFollowerMember).ID == "1")
                                    {
                                        MainFrameControl.txtcomposeMessage.Text = "Update posted successfully";
                                    }
                                    else if ((cmbActivity.SelectedItem as TeamOrFollowerMember).ID == "2")
                                    {
                                        MainFrameControl.txtcomposeMessage.Text = "Question posted successfully";
                                    }
                                    else
                                    {
                                        MainFrameControl.txtcomposeMessage.Text = "Poll posted successfully";
                                    }

                                    MainFrameControl.MessageComposeGridHideTimer.Start();
                                }
                                // Set before Close so Window_Closing does not ask to discard text
                                // that was already posted.
                                Issharesuccesfull = true;
                                Close();
                            }
                            else if (dsJsonData.Tables.Contains("error"))
                            {
                                // The message comes from the first error row: "field message" when
                                // a field is named, otherwise the message alone.
                                string Errormsg = string.Empty;
                                if (dsJsonData.Tables["error"].Columns.Contains("message"))
                                {
                                    Errormsg = dsJsonData.Tables["error"].Rows[0]["message"].ToString();
                                }
                                string field = string.Empty;
                                if (dsJsonData.Tables["error"].Columns.Contains("field"))
                                {
                                    field = dsJsonData.Tables["error"].Rows[0]["field"].ToString();
                                }
                                string strmsg = Errormsg;
                                if (field != string.Empty)
                                {
                                    strmsg = field + " " + Errormsg;
                                }
                                SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                                btnShareMessage.Visibility = System.Windows.Visibility.Visible;
                                ConnectorHelper.ShowMessage(strmsg, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this, "", false, false);

                            }
                            else if (!string.IsNullOrEmpty(myRequest.requestData.strServerError))
                            {
                                // A server error with a response body shows that body; without one
                                // the generic message is used.
                                string msg = Constants.UNEXPECTED_ERROR_MESSAGE;
                                if (!string.IsNullOrEmpty(myRequest.requestData.strResponse))
                                {
                                    msg = myRequest.requestData.strResponse;
                                }
                                ConnectorHelper.ShowMessage(msg, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this, "", false, false);
                                SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                                btnShareMessage.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this, "", false, false);
                                SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                                btnShareMessage.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                        else
                        {
                            ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this, "", false, false);
                            SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                            btnShareMessage.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    else
                    {
                        // Transport errors: "protocolerror" in any letter case gives the generic
                        // message, any other error is reported as having no permission to post in
                        // the team.
                        if (strErr.ToLower() == "protocolerror")
                        {
                            ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this, "", false, false);
                        }
                        else
                        {
                            ConnectorHelper.ShowMessage("You are not authorised to post in the team.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this, "", false, false);
                        }
                        SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                        btnShareMessage.Visibility = System.Windows.Visibility.Visible;
                    }
                    // Releases the request data once the response is handled.
                    myRequest.nullifySoldaFenDataObject(myRequest);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("OnShareMessage Ex_" + ex.Message.ToString(), LoggingLevel.Warn, null, true);
                    ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this, "", false, false);
                    SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    btnShareMessage.Visibility = System.Windows.Visibility.Visible;
                }

            }), DispatcherPriority.Background);
        }

        #endregion Properties

        /// <summary>
        /// Handles the Click event of the btnShareMessage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnShareMessage_Click(object sender, RoutedEventArgs e)
        {
            // Sends the post when IsSharePostEnable agrees. The button is hidden and the progress
            // bar shown until OnShareMessage reports back. Activity "3" sends a "direct" private
            // message to the chosen colleagues; "1" and "2" post to followers or as "team" posts
            // to the chip IDs; "4" creates a poll.
            if (IsSharePostEnable())
            {
                string strResponse = string.Empty;
                FenroDorJsonConnector mjc = null;
                btnShareMessage.Visibility = System.Windows.Visibility.Hidden;
                SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                if ((cmbActivity.SelectedItem as TeamOrFollowerMember).ID == "3")
                {
                    mjc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    mjc.PostPrivateMessageResponseEvent += this.OnShareMessage;
                    mjc.postPrivateMessage(GetAttachmentIDs(), ChatTextBox.Text.ToString(), "direct", GetTeamOrGroupIDs(), visibilityforTeam);

                }
                else if ((cmbActivity.SelectedItem as TeamOrFollowerMember).ID == "1")
                {
                    // Audience "1" posts to followers without target IDs or visibility; audience
                    // "2" sends the chip IDs and visibilityforTeam.
                    if ((cmbTeamorfollower.SelectedItem as TeamOrFollowerMember).ID == "1")
                    {
                        mjc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                        mjc.PostPrivateMessageResponseEvent += this.OnShareMessage;
                        mjc.postNewFeed(GetAttachmentIDs(), ChatTextBox.Text.ToString());
                    }
                    else if ((cmbTeamorfollower.SelectedItem as TeamOrFollowerMember).ID == "2")
                    {
                        mjc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                        mjc.PostPrivateMessageResponseEvent += this.OnShareMessage;
                        mjc.postNewFeed_grouporProj(GetAttachmentIDs(), ChatTextBox.Text.ToString(), "team", GetTeamOrGroupIDs(), visibilityforTeam);
                    }
                }
                else if ((cmbActivity.SelectedItem as TeamOrFollowerMember).ID == "2")
                {

                    if ((cmbTeamorfollower.SelectedItem as TeamOrFollowerMember).ID == "1")
                    {
                        mjc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                        mjc.PostPrivateMessageResponseEvent += this.OnShareMessage;
                        mjc.postAQuestionToFollowers(GetAttachmentIDs(), ChatTextBox.Text.ToString());
                    }
                    else if ((cmbTeamorfollower.SelectedItem as TeamOrFollowerMember).ID == "2")
                    {
                        mjc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                        mjc.PostPrivateMessageResponseEvent += this.OnShareMessage;
                        mjc.postAQuestionInGrouporProject(GetAttachmentIDs(), ChatTextBox.Text.ToString(), "team", GetTeamOrGroupIDs(), visibilityforTeam);
                    }
                }
                else if ((cmbActivity.SelectedItem as TeamOrFollowerMember).ID == "4")
                {
                    // The connector and handler are set up before validation; when validation
                    // fails no request is sent and the button is shown again.
                    mjc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    mjc.PostPrivateMessageResponseEvent += this.OnShareMessage;

                    string strcmbTeamorfollower = string.Empty;
                    string allowVote = "NO";

                    bool validationStatus = true;
                    int validationStatusMessage = 0;

                    string expiryDate;
                    // Poll options are sent as "YES" or "NO" text.
                    if ((chkAllowVote.IsChecked == true))
                    {
                        allowVote = "YES";
                    }

                    expiryDate = string.Empty;

                    if ((chkEndDate.IsChecked == true))
                    {
                        // The close time is the picker's date text plus the chosen hour label such
                        // as "03 PM", parsed with the current culture.
                        string tempDate = DateTimePicker1.Text + " " + cmbTimePicker.SelectedItem.ToString();
                        DateTime dd = Convert.ToDateTime(tempDate).ToUniversalTime();
                        // The local time is converted to UTC and sent as whole seconds since the
                        // Unix epoch; e.g. an instant one day after the epoch is sent as "86400".
                        expiryDate = ((int)dd.Subtract(new DateTime(1970, 1, 1)).TotalSeconds).ToString();

                        DateTime obtainedEndDate = Convert.ToDateTime(tempDate);
                        DateTime currentDate = Convert.ToDateTime(DateTime.Now);
                        // A close time earlier than now is rejected with message code 1.
                        if (obtainedEndDate < currentDate)
                        {
                            validationStatus = false;
                            validationStatusMessage = 1;
                        }
                    }

                    // Without custom choices the poll is sent with chatCustom "NO" and the fixed
                    // list "yes,no,default".
                    string chatCustom = "NO";
                    string choiceValues = "yes,no,default";
                    // Custom choices: commas at either end are trimmed and the text is split on
                    // commas, e.g. ",Red,Blue," gives 2 choices. Empty text or the unchanged
                    // placeholder gives code 2 and more than 10 parts gives code 3; checking stops
                    // at the first failure, and a rejected date skips these checks.
                    if (radCustom.IsChecked == true)
                    {
                        if (validationStatus == true)
                        {
                            chatCustom = "YES";
                            choiceValues = txtCustomOption.Text.Trim(',');
                            string[] arrAllItems = choiceValues.Split(',');

                            if (string.IsNullOrEmpty(choiceValues))
                            {
                                validationStatus = false;
                                validationStatusMessage = 2;
                            }

                            if (validationStatus == true)
                            {
                                if (choiceValues == "Choice 1, Choice 2, Choice 3, Choice 4, Choice 5, Choice 6, Choice 7, Choice 8, Choice 9, Choice 10")
                                {
                                    validationStatus = false;
                                    validationStatusMessage = 2;
                                }
                            }

                            if (validationStatus == true)
                            {
                                if (arrAllItems.Length > 10)
                                {
                                    validationStatus = false;
                                    validationStatusMessage = 3;
                                }
                            }
                        }
                    }

                    string allowComment = "NO";
                    if (chkAllowPostComment.IsChecked == true)
                    {
                        allowComment = "YES";
                    }

                    // Poll audience is sent as "status" for followers and "project" for a team.
                    if ((cmbTeamorfollower.SelectedItem as TeamOrFollowerMember).ID == "1")
                    {
                        strcmbTeamorfollower = "status";
                    }
                    else if ((cmbTeamorfollower.SelectedItem as TeamOrFollowerMember).ID == "2")
                    {
                        strcmbTeamorfollower = "project";
                    }

                    if (validationStatus == true)
                    {
                        mjc.postAPollFeed(GetAttachmentIDs(), ChatCreatePollTextBox.Text.ToString(), strcmbTeamorfollower, GetTeamOrGroupIDs(), allowVote, expiryDate, chatCustom, choiceValues, allowComment, visibilityforTeam);
                    }
                    else
                    {
                        // Validation failed: the button comes back, the progress bar is hidden and
                        // the code picks the message; code 2 keeps the default text about empty
                        // choices.
                        btnShareMessage.Visibility = System.Windows.Visibility.Visible;
                        SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;

                        string validationmessage = "Choices cannot be empty.";
                        if (validationStatusMessage == 1)
                        {
                            validationmessage = "Close Poll Date must be greater than Today's date.";
                        }
                        else if (validationStatusMessage == 3)
                        {
                            validationmessage = "Maximum 10 Choices are allowed.";
                        }
                        ConnectorHelper.ShowMessage(validationmessage, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this, "", false, false);
                    }
                }
            }
        }

        private void btnSendMessage_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover colour for the share button, given as an ARGB hex string; it returns to white
            // when the pointer leaves.
            btnShareMessage.Foreground = bc.ConvertFrom("#FF15ADE2") as SolidColorBrush;
        }

        private void btnSendMessage_MouseLeave(object sender, MouseEventArgs e)
        {
            btnShareMessage.Foreground = Brushes.White;
        }

        private void TeamSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TeamSearch.Text = TeamSearch.Text;
        }

        private void TeamWrapPanel_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            FocusAutocompletebox();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {            
            // After no successful post, closing asks for confirmation when attachments exist or
            // either text box holds text that is not a placeholder. Any answer other than "YES"
            // cancels the close.
            if (!Issharesuccesfull)
            {
                // The prompt shows if there are attachments, or if either the chat text or the
                // poll text is non-empty and not a placeholder.
                if (stkAttach.Children.Count > 0 || (ChatTextBox.Text != "What are you working on? Use @ to mention colleagues." && ChatTextBox.Text != ""
                    && ChatTextBox.Text != "Write your update in team" && ChatTextBox.Text != ""
                   && ChatTextBox.Text != "Type your message here" && ChatTextBox.Text != ""
                    && ChatTextBox.Text != "What's your question?" && ChatTextBox.Text != ""
                    && ChatTextBox.Text != "What would you like to find out?" && ChatTextBox.Text != "")
                    || (ChatCreatePollTextBox.Text != "What would you like to find out?" && ChatCreatePollTextBox.Text != ""
                    && ChatCreatePollTextBox.Text != "What are you working on? Use @ to mention colleagues."))
                {
                    string msg = "Are you sure? Closing the 'Compose' window will erase any unshared text and attachments.";
                    ConnectorHelper.ShowMessage(msg, "Close Compose", "CloseCancel", "Exclamation", this, "", false, false);
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        return;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }

        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the TeamWrapPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void TeamWrapPanel_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Keyboard handling for the chip panel, whose last item is the search box. Delete
            // removes the selected chip and selects what now sits at its index, or focuses the
            // search box if that is the box. Example: chips A, B and the box with B selected:
            // Delete removes B, index 1 now holds the box, so the box gets focus.
            if (e.Key == Key.Delete)
            {
                ComposeTeamControl selectedItem = TeamWrapPanel.SelectedItem as ComposeTeamControl;
                if (selectedItem != null)
                {
                    int currentSelectedIndex = TeamWrapPanel.SelectedIndex;
                    RemoveTeamControl(selectedItem);

                    ComposeTeamControl nextSelectedItem = TeamWrapPanel.Items[currentSelectedIndex] as ComposeTeamControl;
                    if (nextSelectedItem != null)
                    {
                        TeamWrapPanel.SelectedIndex = currentSelectedIndex;
                    }
                    else
                    {
                        FocusAutocompletebox();
                    }
                }
            }
            else if (e.Key == Key.Back)
            {
                // Backspace on a selected chip removes it and focuses the chip before it, or the
                // search box when it was first.
                ComposeTeamControl selectedItem = TeamWrapPanel.SelectedItem as ComposeTeamControl;
                if (selectedItem != null)
                {
                    int currentSelectedIndex = TeamWrapPanel.SelectedIndex;
                    RemoveTeamControl(selectedItem);

                    if (currentSelectedIndex != 0)
                    {
                        TeamWrapPanel.SelectedIndex = currentSelectedIndex - 1;

                        var item = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;

                        ListBoxItem myListBoxItem = (ListBoxItem)(TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(item));
                        System.Windows.Input.Keyboard.Focus(myListBoxItem);
                    }
                    else
                    {
                        FocusAutocompletebox();
                    }
                }
                else if (string.IsNullOrEmpty(TeamSearch.Text))
                {
                    // Backspace in an empty search box removes the chip before the selected item:
                    // with A, B and the box selected at index 2, B is removed.
                    int selectedIndex = TeamWrapPanel.SelectedIndex - 1;
                    if (selectedIndex > -1)
                    {
                        ComposeTeamControl item = TeamWrapPanel.Items[selectedIndex] as ComposeTeamControl;
                        RemoveTeamControl(item);
                    }
                }
            }
            else if (e.Key == Key.Left)
            {
                // Left from the search box (last item) with nothing typed moves to the last chip;
                // Left on a later chip moves to the one before. Marking the key handled stops the
                // box from also moving its caret.
                if (TeamWrapPanel.SelectedIndex == TeamWrapPanel.Items.Count - 1) //if the last item is selected
                {
                    if (string.IsNullOrEmpty(TeamSearch.SearchText) && TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex != -1)
                    {
                        ComposeTeamControl item = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex - 1] as ComposeTeamControl;
                        if (item != null)
                        {
                            TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex - 1;

                            ListBoxItem myListBoxItem = (ListBoxItem)(TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(item));
                            System.Windows.Input.Keyboard.Focus(myListBoxItem);
                            e.Handled = true;
                        }
                    }
                }
                else if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex > 0) //if items count is more than one and not first item is selected
                {
                    ComposeTeamControl item = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex - 1] as ComposeTeamControl;
                    if (item != null)
                    {
                        TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex - 1;

                        var selectedItem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;

                        ListBoxItem myListBoxItem = (ListBoxItem)(TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(selectedItem));
                        System.Windows.Input.Keyboard.Focus(myListBoxItem);

                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == Key.Right)
            {
                // Right on the last chip (index Count - 2) goes to the search box; Right on an
                // earlier chip moves to the next one.
                if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex == TeamWrapPanel.Items.Count - 2)// if selected index is last control 
                {
                    FocusAutocompletebox();
                    e.Handled = true;
                }
                else if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex > -1
                    && TeamWrapPanel.SelectedIndex != TeamWrapPanel.Items.Count - 1)
                {
                    ComposeTeamControl item = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex + 1] as ComposeTeamControl;
                    if (item != null)
                    {
                        TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex + 1;

                        var selectedItem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;

                        ListBoxItem myListBoxItem = (ListBoxItem)(TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(selectedItem));
                        System.Windows.Input.Keyboard.Focus(myListBoxItem);

                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the PreviewGotKeyboardFocus event of the TeamWrapPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        private void TeamWrapPanel_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // When the list item that hosts the search box gets focus, focus moves into the box's
            // inner text box and the event is handled, so typing reaches the search box rather
            // than the list item.
            var myNewFocus = e.NewFocus;
            if (myNewFocus != null)
            {
                ListBoxItem myNewListBoxItem = myNewFocus as ListBoxItem;
                if (myNewListBoxItem != null)
                {
                    AutoCompleteBox myNewAutoCompleteBoxItem = myNewListBoxItem.Content as AutoCompleteBox;
                    if (myNewAutoCompleteBoxItem != null)
                    {
                        FocusAutocompletebox();
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// hides the team member grid place holder.
        /// </summary>
        private void hideTeamMemberGridPlaceHolder(TeamOrFollowerMember Teamemberitem)
        {
            // Marks a member as having a real photo: photo grid shown, placeholder hidden, the
            // first placeholder colour and no initials.
            Teamemberitem.gridProfileImageVisibility = "Visible";
            Teamemberitem.gridProfilePlaceHolderVisibility = "Collapsed";
            Teamemberitem.borderPlaceHolderColor = SeldaTra.Helper.ProfilePlaceHolderGridColor[0];
            Teamemberitem.profileName = string.Empty;
        }

        /// <summary>
        /// Sets the team member grid place holder.
        /// </summary>
        private void setTeamMemberGridPlaceHolder(TeamOrFollowerMember Teamemberitem, DataRow dataRow = null)
        {
            // Marks a member as using the placeholder. With a row, colour and initials come from
            // its gridProfilePlaceHolderColor and ProfileNameForPlaceholder columns; without one,
            // the colour is Helper.ProfilePlaceHolderGridColor at the getSumOfDigits index of the
            // ID and the initials come from Helper.GetUserNameForPlaceHolder.
            Teamemberitem.gridProfileImageVisibility = "Collapsed";
            Teamemberitem.gridProfilePlaceHolderVisibility = "Visible";
            if (dataRow == null)
            {
                long valueForPlaceholderGridColor = Helper.getSumOfDigits(Teamemberitem.ID);
                Teamemberitem.borderPlaceHolderColor = SeldaTra.Helper.ProfilePlaceHolderGridColor[Convert.ToInt16(valueForPlaceholderGridColor)];
                Teamemberitem.profileName = Helper.GetUserNameForPlaceHolder(Teamemberitem.Name, "chat");
            }
            else
            {
                Teamemberitem.borderPlaceHolderColor = dataRow["gridProfilePlaceHolderColor"].ToString();
                Teamemberitem.profileName = dataRow["ProfileNameForPlaceholder"].ToString();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Dispose runs once the window has closed, after Window_Closing allowed it.
            Dispose();
        }

        #region Auto Search in Colleague List

        public void SetAutocompletebox()
        {
            // Private-message autocomplete: adds the colleagues from the cached colleague table to
            // _colleagueaMembers and rebinds TeamSearch. It also creates
            // colleaguesMasterDatatable, which SetSearchColleaguesList needs before it can merge
            // server results.
            try
            {
                // merging colleagues with autocomplete.
                DataTable ColluguesContacts = GetColluguesContacts();
                if (ColluguesContacts != null)
                {
                    MergeAutocompleteserchcontacts(ColluguesContacts);
                }
                TeamSearch.ItemsSource = null;
                TeamSearch.ItemsSource = _colleagueaMembers;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetAutocompletebox Ex_" + ex.Message.ToString(), LoggingLevel.Warn, null, true);
            }

        }

        public DataTable GetColluguesContacts()
        {
            try
            {
                // The cache is made once as a Clone of the frame's colleague master table;
                // DataTable.Clone copies the columns but no rows, so the first merge adds nothing
                // and rows arrive later from server searches.
                if (MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    if (colleaguesMasterDatatable == null)
                    {
                        colleaguesMasterDatatable = new System.Data.DataTable();
                        colleaguesMasterDatatable = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clone();
                    }
                    return colleaguesMasterDatatable;
                }
                else
                {
                    // With no master list, an empty table is prepared through the list control so
                    // later searches still find the expected columns, and null is returned so
                    // nothing is merged.
                    colleaguesMasterDatatable = new System.Data.DataTable();
                    if (MainFrameControl.chatColleaguesListControl != null)
                    {
                        colleaguesMasterDatatable = MainFrameControl.chatColleaguesListControl.InitializeDatatable_listview(colleaguesMasterDatatable);
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetColluguesContacts Ex_" + ex.Message.ToString(), LoggingLevel.Warn, null, true);
                return null;
            }

        }

        public void MergeAutocompleteserchcontacts(DataTable ColluguesContacts)
        {
            try
            {
                // Adds each row that is not a group chat as a colleague, skipping IDs already
                // present. Photo and placeholder data follow the same rules as the other builders,
                // with the placeholder computed from ID and name.
                if (ColluguesContacts != null)
                {
                    DataRowCollection rows = ColluguesContacts.Rows;
                    foreach (DataRow dr in rows)
                    {
                        if (dr["chatType"].ToString().ToUpper() != "groupchat".ToUpper())
                        {
                            TeamOrFollowerMember Teamemberitem = new TeamOrFollowerMember();
                            Teamemberitem.ID = dr["chatColleagueID"].ToString();
                            Teamemberitem.Name = dr["chatScreenname"].ToString();
                            Teamemberitem.ImageFilePath = dr["chatphoto"].ToString();
                            Teamemberitem.HasDefaultPhoto = dr["has_default_photo"].ToString();
                            string gridProfileImageVisibility = dr["gridProfileImageVisibility"].ToString();
                            if (Teamemberitem.HasDefaultPhoto.ToUpper() == "TRUE" || gridProfileImageVisibility.ToUpper() == "Collapsed".ToUpper())
                            {
                                setTeamMemberGridPlaceHolder(Teamemberitem);
                            }
                            else
                            {
                                hideTeamMemberGridPlaceHolder(Teamemberitem);
                            }
                            try
                            {
                                Teamemberitem.Imagebitmap = Helper.GetBitmapImage(Teamemberitem.ImageFilePath, UriKind.RelativeOrAbsolute);
                            }
                            catch (Exception exp)
                            {
                                Teamemberitem.Imagebitmap = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                            }


                            var colleagueMember = _colleagueaMembers.FirstOrDefault(obj => obj.ID == Teamemberitem.ID);
                            if (colleagueMember == null)
                            {
                                _colleagueaMembers.Add(Teamemberitem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MergeAutocompleteserchcontacts Ex_" + ex.Message.ToString(), LoggingLevel.Warn, null, true);
            }
        }

        private void TeamSearch_Populating(object sender, PopulatingEventArgs e)
        {
            try
            {
                // Private-message mode only. PopulateComplete is called at once so the box filters
                // its current items without waiting; real typed text also starts a server search
                // on a thread-pool thread through BeginInvoke. Empty text and placeholders are not
                // searched.
                if (type == "PRIVATEMESSAGE")
                {
                    TeamSearch.PopulateComplete();

                    if (TeamSearch.Text != null && TeamSearch.Text != string.Empty && TeamSearch.Text != Constants.STR_ENTER_COLLEAGUE_NAME
                        && TeamSearch.Text != Constants.STR_ENTER_COLLEAGUENAME && TeamSearch.Text != "Start typing in a project, group, department, opportunity name")
                    {
                        DoWorkOneArgDelegate SearchQuery = new DoWorkOneArgDelegate(SearchServiceCall);
                        SearchQuery.BeginInvoke(TeamSearch.Text, null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TeamSearch_Populating Ex_" + ex.Message.ToString(), LoggingLevel.Warn, null, true);
            }

            return;
        }

        /// <summary>
        /// Searches colleagues on the server
        /// </summary>
        /// <param name="SearchText">The search text</param>
        public void SearchServiceCall(string SearchText)
        {
            // Runs off the UI thread. Calls the server's colleague search synchronously; an error
            // response is checked for a suspended domain or deactivated user, which triggers
            // logout and a message without using the results. Otherwise the JSON goes to
            // SetSearchColleaguesList on the UI thread.
            try
            {
                if (MainFrameControl != null)
                {
                    FenroDorJsonConnector mjc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    string lstrFilesJSON = mjc.getSearchColleaguesList(SearchText);

                    //check session whether it expired.
                    if (lstrFilesJSON != string.Empty && mjc.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                    {
                        DataSet tempDataSet = mjc.GetDataSetFromJSON(lstrFilesJSON);
                        //if domain is suspended or user is deactivated then we need to logout and show a message
                        bool isDomainSuspendedORUserDeActivated = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (isDomainSuspendedORUserDeActivated)
                        {
                            //we need to logout
                            Dispatcher.BeginInvoke(new Action(() =>
                            {

                                //call logout
                                UpdateNotificationUIDelegate updateDelegate = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                updateDelegate.BeginInvoke(null, null);
                                //show a message
                                string isDomainSuspendedORUserDeActivatedErrorMessage = MainFrameControl.getErrorMessageString(tempDataSet);
                                ConnectorHelper.ShowMessage(isDomainSuspendedORUserDeActivatedErrorMessage, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false);
                            }));
                            return;//return from the method
                        }
                    }

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetSearchColleaguesList(lstrFilesJSON);
                    }), DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SearchServiceCall Ex_" + ex.Message.ToString(), LoggingLevel.Warn, null, true);
            }

        }

        /// <summary>
        /// Adds the colleagues found on the server to the autocomplete list
        /// </summary>
        /// <param name="lstrFilesJSON"></param>
        public void SetSearchColleaguesList(string lstrFilesJSON)
        {
            try
            {
                string nickName = string.Empty;

                DataRow drEmail;
                DataRow drrefresh_previewURLdr;

                DataTable refresh_previewURL_SearchdataTable = null;
                DataTable SearchColleaguesTable = null;

                // Turns a server colleague search into autocomplete entries. Each user in the
                // "users" table whose ID, trimmed and compared case-insensitively, is not yet in
                // colleaguesMasterDatatable gets a row in SearchColleaguesTable, plus a row with
                // its image URL for the photo download. Nothing happens until GetColluguesContacts
                // has created colleaguesMasterDatatable.
                if (lstrFilesJSON != string.Empty)
                {
                    FenroDorJsonConnector mjc = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    System.Data.DataSet SearchdsJsonResult = mjc.GetDataSetFromJSON(lstrFilesJSON);

                    if ((SearchdsJsonResult.Tables["users"] != null) && (colleaguesMasterDatatable != null))
                    {
                        DataTable ColleaguesTable = SearchdsJsonResult.Tables["users"];

                        refresh_previewURL_SearchdataTable = new DataTable();
                        refresh_previewURL_SearchdataTable = colleaguesMasterDatatable.Clone();

                        SearchColleaguesTable = new DataTable();
                        SearchColleaguesTable = colleaguesMasterDatatable.Clone();
                        
                        for (int i = 0; i < ColleaguesTable.Rows.Count; i++)
                        {
                            EnumerableRowCollection<DataRow> list1 = from n in colleaguesMasterDatatable.AsEnumerable()
                                                                     where n.Field<string>("chatColleagueID").ToLower() == ColleaguesTable.Rows[i]["id"].ToString().ToLower().Trim()
                                                                     select n;

                            if (list1.Count() <= 0)
                            {
                                drEmail = SearchColleaguesTable.NewRow();
                                drrefresh_previewURLdr = refresh_previewURL_SearchdataTable.NewRow();

                                drEmail["chatColleagueID"] = ColleaguesTable.Rows[i]["id"];
                                drrefresh_previewURLdr["chatColleagueID"] = ColleaguesTable.Rows[i]["id"];
                                drEmail["chatEmailID"] = ColleaguesTable.Rows[i]["email"];

                                // Guest users (user_type "G") get " (Guest)" after their name.
                                if (ColleaguesTable.Rows[i]["user_type"] != null && ColleaguesTable.Rows[i]["user_type"].ToString().ToUpper() == "G")
                                {
                                    nickName = " (Guest)";
                                }
                                else
                                {
                                    nickName = "";
                                }

                                if (ColleaguesTable.Rows[i]["name"] != null)
                                {
                                    // Names arrive URL-escaped; they are unescaped before
                                    // Helper.GetSpecialCharactersFromString is applied.
                                    drEmail["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ColleaguesTable.Rows[i]["name"]))) + nickName;
                                }

                                // The entry starts with the default user image; the real image URL
                                // goes to the second table for the download thread.
                                drEmail["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                drrefresh_previewURLdr["chatPhoto"] = ColleaguesTable.Rows[i]["image_url"];
                                drEmail["chatWebURL"] = ColleaguesTable.Rows[i]["image_url"];
                                drEmail["gridColleagueViewVisibility"] = "Visible";
                                drEmail["gridSameDomainColleaguesVisibility"] = "Collapsed";
                                drEmail["gridOtherDomainColleaguesVisibility"] = "Collapsed";
                                drEmail["chatPresence"] = ColleaguesTable.Rows[i]["presence_option_id"];

                                string photoTitle = ColleaguesTable.Rows[i]["presence_string"].ToString();
                                drEmail["chatPresenceString"] = photoTitle;

                                // Presence text chooses the icon and presence type: "Online",
                                // "Online On Mobile", "Busy" and "Idle", in any letter case, mark
                                // a chat contact; any other text marks an offline follower.
                                if (photoTitle.ToLower() == "Online".ToLower())
                                {
                                    drEmail["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_online.png";
                                    drEmail["chatType"] = (int)FenroDorAPI.ConversationType.Chat;
                                    drEmail["chatPresenceType"] = (int)FenroDorAPI.PresenceType.Online;
                                }
                                else if (photoTitle.ToLower() == "Online On Mobile".ToLower())
                                {
                                    drEmail["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_mobile.png";
                                    drEmail["chatType"] = (int)FenroDorAPI.ConversationType.Chat;
                                    drEmail["chatPresenceType"] = (int)FenroDorAPI.PresenceType.OnlineOnMobile;
                                }
                                else if (photoTitle.ToLower() == "Busy".ToLower())
                                {
                                    drEmail["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_busy.png";
                                    drEmail["chatType"] = (int)FenroDorAPI.ConversationType.Chat;
                                    drEmail["chatPresenceType"] = (int)FenroDorAPI.PresenceType.Busy;
                                }
                                else if (photoTitle.ToLower() == "Idle".ToLower())
                                {
                                    drEmail["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_idle.png";
                                    drEmail["chatType"] = (int)FenroDorAPI.ConversationType.Chat;
                                    drEmail["chatPresenceType"] = (int)FenroDorAPI.PresenceType.Idle;
                                }
                                else
                                {
                                    drEmail["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                                    drEmail["chatType"] = (int)FenroDorAPI.ConversationType.FollowerUser;
                                    drEmail["chatPresenceType"] = (int)FenroDorAPI.PresenceType.Offline;
                                }
                                SearchColleaguesTable.Rows.Add(drEmail);
                                refresh_previewURL_SearchdataTable.Rows.Add(drrefresh_previewURLdr);
                            }

                        }
                        if (SearchColleaguesTable != null)
                        {
                            // The new rows join the master table so the next search skips them,
                            // then become entries; rebinding and PopulateComplete refresh the open
                            // drop-down.
                            colleaguesMasterDatatable.Merge(SearchColleaguesTable);
                            MergeAutocompleteserchcontacts(SearchColleaguesTable);
                            TeamSearch.ItemsSource = null;
                            TeamSearch.ItemsSource = _colleagueaMembers;
                            TeamSearch.PopulateComplete();

                        }

                        lthrThread = new System.Threading.Thread(new System.Threading.ThreadStart(delegate()
                        {
                            if (refresh_previewURL_SearchdataTable != null && refresh_previewURL_SearchdataTable.Rows.Count > 0)
                            {
                                RefreshImageThumbnail_Autocomplete(refresh_previewURL_SearchdataTable);
                            }
                        }));
                        lthrThread.SetApartmentState(System.Threading.ApartmentState.STA);
                        // Photos are only downloaded while logged in (loggedInState 1); the thread
                        // object is created either way.
                        if (Constants.loggedInState == 1)
                        {
                            lthrThread.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetSearchColleaguesList Ex_" + ex.Message.ToString(), LoggingLevel.Warn, null, true);
            }
        }
        /// <summary>
        /// Stops the running thumbnail refresh thread
        /// </summary>
        public void ResetThread()
        {
            try
            {
                // Stops the photo download thread started by SetSearchColleaguesList while it is
                // still running; errors are only logged.
                if (lthrThread != null && lthrThread.IsAlive == true)
                {
                    lthrThread.Abort();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ResetThread sharewindow Ex_" + ex.Message.ToString(), LoggingLevel.Warn, null, true);
            }
        }


        /// <summary>
        /// download the previewURL and store it to the local path.
        /// </summary>
        private void RefreshImageThumbnail_Autocomplete(System.Data.DataTable prefresh_previewURL_dataTable)
        {
            // Runs on the photo download thread. For each queued colleague it downloads the photo
            // unless the URL is one of the default images, and on success replaces the entry's
            // placeholder with the downloaded image. The loop stops once the logged-in state
            // becomes 0; a failure for one colleague is logged and the loop goes on.
            int count = prefresh_previewURL_dataTable.Rows.Count;

            string id = string.Empty;
            string Preview_URL = string.Empty;

            for (var i = 0; i < count; i++)
            {
                try
                {
                    if (Constants.loggedInState == 0)
                    {
                        break;
                    }
                    string Profilephoto = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatPhoto");
                    id = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatColleagueID");
                    if (Profilephoto.Contains("/images/users/default/1.gif") || Profilephoto.Contains("/images/default_images"))
                    {
                        continue;
                    }
                    Preview_URL = ImageThumbnail.DownlodChatImage(id, Profilephoto);
                    if (Preview_URL != null)
                    {
                        SetImageSourcetoAutocomple(Preview_URL, id);
                    }
                }
                catch (System.Exception ex)
                {
                    Helper.WriteToLogFile("RefreshImageThumbnail_Autocomplete Share ex::" + id + "::" + Preview_URL + "::" + ex.Message, LoggingLevel.Warn, null, true);
                }
            }
        }

        public void SetImageSourcetoAutocomple(string Preview_URL, string id)
        {
            // Runs on the UI thread through Invoke because it changes entries bound to the
            // autocomplete. The first entry with the ID gets the photo; if the image fails to
            // load, the default image is shown while ImageFilePath still records the downloaded
            // path.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    TeamOrFollowerMember tempteammember = null;
                    if (_colleagueaMembers != null)
                    {
                        foreach (TeamOrFollowerMember item in _colleagueaMembers)
                        {
                            if (item.ID == id)
                            {
                                tempteammember = item;
                                break;
                            }
                        }
                        if (tempteammember != null)
                        {
                            try
                            {
                                hideTeamMemberGridPlaceHolder(tempteammember);
                                tempteammember.Imagebitmap = SeldaTra.Helper.GetBitmapImage(Preview_URL, UriKind.RelativeOrAbsolute);
                            }
                            catch (Exception exp)
                            {
                                tempteammember.Imagebitmap = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                            }
                            tempteammember.ImageFilePath = Preview_URL;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("SetImageSourcetoAutocomple composewindow ex::" + ex.Message, LoggingLevel.Warn, null, true);
                }
                
            }));

        }

        public void SetImageSourcetoTeamMemberAutocomple(string Preview_URL, string id)
        {
            // Team counterpart: updates the first team with the ID in TeamMembers and rebinds the
            // autocomplete so the new picture shows.
            this.Dispatcher.Invoke(new Action(() =>
            {
                TeamOrFollowerMember tempteammember = null;
                foreach (TeamOrFollowerMember item in TeamMembers)
                {
                    if (item.ID == id)
                    {
                        tempteammember = item;
                        break;
                    }
                }
                if (tempteammember != null)
                {
                    try
                    {
                        hideTeamMemberGridPlaceHolder(tempteammember);
                        tempteammember.Imagebitmap = SeldaTra.Helper.GetBitmapImage(Preview_URL, UriKind.RelativeOrAbsolute);
                    }
                    catch (Exception exp)
                    {
                        tempteammember.Imagebitmap = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                    }
                    tempteammember.ImageFilePath = Preview_URL;
                }
                try
                {
                    TeamSearch.ItemsSource = null;
                    TeamSearch.ItemsSource = TeamMembers;
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("RefreshImageThumbnail_Autocomplete chatscreen ex::" + ex.Message, LoggingLevel.Warn, null, true);
                }
            }));

        }
        #endregion

        #region GuestMessage ContentAssist

        /// <summary>
        /// Gets or sets the content assist source.
        /// </summary>
        /// <value>
        /// The content assist source.
        /// </value>
        public List<TeamOrFollowerMember> ContentAssistSource
        {
            // Mention suggestions; InitRichTextBoxSource refills this list from MemberControls.
            get { return (List<TeamOrFollowerMember>)GetValue(ContentAssistSourceProperty); }
            set { SetValue(ContentAssistSourceProperty, value); }
        }

        /// <summary>
        /// Initializes the rich text box source.
        /// </summary>
        private void InitRichTextBoxSource()
        {
            // Replaces the contents of ContentAssistSource with MemberControls on the UI thread.
            // The list object is cleared and refilled rather than replaced, so anything bound to
            // it keeps the same instance.
            Dispatcher.Invoke(new Action(() =>
            {
                if (MemberControls != null && ContentAssistSource != null)
                {
                    if (ContentAssistSource.Any())
                    {
                        ContentAssistSource.Clear();
                    }
                    foreach (var itm in MemberControls)
                    {
                        var colleague = itm;
                        ContentAssistSource.Add(colleague);
                    }
                }
            }));
        }

        internal void GetColleaguesList()
        {
            // Builds MemberControls on the UI thread from the colleague list control's mention
            // table. Each row gives ID, name, default-photo flag and the two mention strings;
            // guests (user_type "G") get " (Guest)" when that column exists. Nothing is added when
            // the table is missing or empty.
            Dispatcher.Invoke(new Action(() =>
            {
                if (MemberControls != null && !MemberControls.Any())
                {
                    MemberControls.Clear();
                }

                if (MemberControls == null)
                {
                    MemberControls = new List<TeamOrFollowerMember>();
                }

                List<TeamOrFollowerMember> colleaguesList = new List<TeamOrFollowerMember>();

                DataTable colleaguesDt = MainFrameControl.chatColleaguesListControl.ColleaguesTableForMentions;

                if (colleaguesDt != null && colleaguesDt.Rows.Count > 0)
                {
                    for (int i = 0; i < colleaguesDt.Rows.Count; i++)
                    {
                        DataRow row = colleaguesDt.Rows[i];
                        TeamOrFollowerMember teamMember = new TeamOrFollowerMember();
                        teamMember.ID = row["id"].ToString();
                        teamMember.Name = row["name"].ToString();
                        teamMember.HasDefaultPhoto = row["has_default_photo"].ToString();
                        teamMember.UserMention = row["user_mention"].ToString();
                        teamMember.HumanMention = row["human_mention"].ToString();

                        if (colleaguesDt.Columns.Contains("user_type"))
                        {
                            teamMember.userType = row["user_type"].ToString();
                            if (teamMember.userType.ToUpper() == "G")
                            {
                                teamMember.Name += " (Guest)";
                            }
                        }

                        // Each photo downloads on its own task; ImageFilePath is set when the
                        // download returns, or to the row's photo value when no local path comes
                        // back. Entries join the list before these tasks finish.
                        Action action = () =>
                        {
                            string imagePath = ImageThumbnail.DownlodChatImage(teamMember.ID, row["photo"].ToString());
                            teamMember.ImageFilePath = !string.IsNullOrEmpty(imagePath) ? (imagePath) : row["photo"].ToString();
                        };
                        System.Threading.Tasks.Task.Run(action);

                        colleaguesList.Add(teamMember);
                    }

                    // Members are added only after the whole table has been read, so a row that
                    // throws stops the method before any member is added.
                    foreach (TeamOrFollowerMember member in colleaguesList)
                    {
                        MemberControls.Add(member);
                    }
                }
            }));
        }

        /// <summary>
        /// Gets or sets the member controls.
        /// </summary>
        /// <value>
        /// The member controls.
        /// </value>
        public List<TeamOrFollowerMember> MemberControls { get; set; }

        /// <summary>
        /// Gets or sets the content assist triggers.
        /// </summary>
        /// <value>
        /// The content assist triggers.
        /// </value>
        public List<char> ContentAssistTriggers
        {
            get { return (List<char>)GetValue(ContentAssistTriggersProperty); }
            set { SetValue(ContentAssistTriggersProperty, value); }
        }

        /// <summary>
        /// Initializes the rich text box intellisense trigger.
        /// </summary>
        private void InitRichTextBoxIntellisenseTrigger()
        {
            // '@' starts a mention, as the update placeholder tells the user.
            ContentAssistTriggers.Add('@');
        }
        #endregion GuestMessage ContentAssist

        #region PollFormat
        private void cmbActivity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Applies the activity choice: the text or poll grid, button caption, placeholder,
            // follower or team mode and window size. Follower versus team comes from the audience
            // combo's current ID, "1" meaning followers. Private message ("3") hides the audience
            // combo, clears chips and loads colleagues.
            if (cmbActivity.SelectedItem != null)
            {
                IsChatCalliuguelistPresent = false;
                RefreshTeams.Visibility = System.Windows.Visibility.Collapsed;
                TeamSearch.MinimumPrefixLength = 0;
                TeamOrFollowerMember selectedActivity = cmbActivity.SelectedItem as TeamOrFollowerMember;
                if (selectedActivity.ID == "1")
                {
                    textInputGrid.Visibility = System.Windows.Visibility.Visible;
                    CreatePollGrid.Visibility = System.Windows.Visibility.Collapsed;
                    tblkSeparator.Visibility = System.Windows.Visibility.Visible;
                    cmbTeamorfollower.Visibility = System.Windows.Visibility.Visible;

                    btnShareMessage.Content = "Share";
                    TeamOrFollowerMember cmbTeamorfollowerActivity = cmbTeamorfollower.SelectedItem as TeamOrFollowerMember;
                    // The audience combo has a selection here: SetTeamCombo selects its first entry
                    // before the activity combo is filled.
                    if (cmbTeamorfollowerActivity.ID == "1")
                    {
                        ChatTextBox.Text = "What are you working on? Use @ to mention colleagues.";
                        brderTeam.Visibility = System.Windows.Visibility.Collapsed;
                        type = "SHAREANUPDATE";
                    }
                    else
                    {
                        ChatTextBox.Text = "Write your update in team";
                        type = "MNUUPDATETEAM";
                        if (TeamWrapPanel.Items.Count == 1)
                        {
                            TeamSearch.Text = "Start typing in a project, group, department, opportunity name";
                        }

                        // Coming from private message, the audience combo is reset to its first
                        // entry, since the chips and search source were set up for colleagues.
                        if (previousSelectedID == "3")
                        {
                            cmbTeamorfollower.SelectedIndex= 0;
                        }
                    }
                    // Text activities use a 415-pixel window; polls use 480 and fix MaxHeight as
                    // well.
                    this.Height = 415;
                    this.MinHeight = 415; 
                }
                else if (selectedActivity.ID == "2")
                {
                    textInputGrid.Visibility = System.Windows.Visibility.Visible;
                    CreatePollGrid.Visibility = System.Windows.Visibility.Collapsed;
                    cmbTeamorfollower.Visibility = System.Windows.Visibility.Visible;
                    tblkSeparator.Visibility = System.Windows.Visibility.Visible;

                    ChatTextBox.Text = "What's your question?";
                    btnShareMessage.Content = "Ask";
                    TeamOrFollowerMember cmbTeamorfollowerActivity = cmbTeamorfollower.SelectedItem as TeamOrFollowerMember;
                    if (cmbTeamorfollowerActivity.ID == "1")
                    {
 
                        brderTeam.Visibility = System.Windows.Visibility.Collapsed;
                        type = "ASKAQUESTION";
                    }
                    else
                    {
                        if (TeamWrapPanel.Items.Count == 1)
                        {
                            TeamSearch.Text = "Start typing in a project, group, department, opportunity name";
                        }

                        type = "MNUASKQUESTIONTOTEAM";
                        if (previousSelectedID == "3")
                        {
                            cmbTeamorfollower.SelectedIndex = 0;
                        }
                    }
                    this.Height = 415;
                    this.MinHeight = 415; 


                }

                else if (selectedActivity.ID == "3")
                {
                    textInputGrid.Visibility = System.Windows.Visibility.Visible;
                    CreatePollGrid.Visibility = System.Windows.Visibility.Collapsed;
                    btnShareMessage.Content = "Send";
                    ChatTextBox.Text = "Type your message here";
                 
                    cmbTeamorfollower.Visibility = System.Windows.Visibility.Collapsed;
                    tblkSeparator.Visibility = System.Windows.Visibility.Collapsed;
                    // Chips chosen for teams are cleared before switching the search source to
                    // colleagues.
                    IsguestmemberPresent(); ClearData(); brderTeam.Visibility = System.Windows.Visibility.Visible;
                    type = "PRIVATEMESSAGE";
                    TeamSearch.Text = Constants.STR_ENTER_COLLEAGUENAME;
                    TeamSearch.ItemsSource = _colleagueaMembers;

                    SetColleagueMemberCombo();
                    SetAutocompletebox();
                    this.Height = 415;
                    this.MinHeight = 415; 
                }
                else if (selectedActivity.ID == "4")
                {
                    // Poll layout: the taller window, the poll grid instead of the text grid, and
                    // the audience combo shown.
                    this.Height = 480;
                    this.MaxHeight = 480;
                    this.MinHeight = 480;
                    textInputGrid.Visibility = System.Windows.Visibility.Collapsed;
                    CreatePollGrid.Visibility = System.Windows.Visibility.Visible;
                    cmbTeamorfollower.Visibility = System.Windows.Visibility.Visible;
                    tblkSeparator.Visibility = System.Windows.Visibility.Visible;

                    ChatCreatePollTextBox.Text = "What would you like to find out?";
                    btnShareMessage.Content = "Create";
                    TeamOrFollowerMember cmbTeamorfollowerActivity = cmbTeamorfollower.SelectedItem as TeamOrFollowerMember;
                    if (cmbTeamorfollowerActivity.ID == "1")
                    {
                        type = "CREATEAPOLL";
                        brderTeam.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        type = "MNUCREATEPOLLINTEAM";
                        if (TeamWrapPanel.Items.Count == 1)
                        {
                            TeamSearch.Text = "Start typing in a project, group, department, opportunity name";
                        }

                        if (previousSelectedID == "3")
                        {
                            cmbTeamorfollower.SelectedIndex = 0;
                        }
                    }
                }

                // Remembered so the next change knows whether it is leaving private-message mode.
                previousSelectedID = selectedActivity.ID;
                ChatTextBox.Foreground = Brushes.Gray;
                ChatCreatePollTextBox.Foreground = Brushes.Gray;
                // Every activity change returns the poll to default choices through
                // radDefault_Checked.
                radDefault.IsChecked = true;
            }

        }

        /// <summary>
        /// Sets the activity combo.
        /// </summary>
        public void SetActivityCombo()
        {
            // Fills the activity combo: update (ID "1") always, then question ("2"), private
            // message ("3") and poll ("4") only when the site enables each, in that order. The
            // constructor's index choices depend on this order. Selecting index 0 applies the
            // update activity.
            TeamOrFollowerMember item = new TeamOrFollowerMember();
            item.ID = "1";
            item.ImageFilePath = "pack://application:,,,/Resources/UserControl/Compose_Followers.png";
            item.Name = "Share an Update";

            TeamOrFollowerMember item2 = new TeamOrFollowerMember();
            item2.ID = "2";
            item2.ImageFilePath = "pack://application:,,,/Resources/UserControl/Compose_TeamFull.png";
            item2.Name = "Ask a Question";

            TeamOrFollowerMember item3 = new TeamOrFollowerMember();
            item3.ID = "3";
            item3.ImageFilePath = "pack://application:,,,/Resources/UserControl/Compose_Private.png";
            item3.Name = "Private Message";

            TeamOrFollowerMember item4 = new TeamOrFollowerMember();
            item4.ID = "4";
            item4.ImageFilePath = "pack://application:,,,/Resources/UserControl/Compose_Private.png";
            item4.Name = "Create a Poll";

            _cmbActivity.Add(item);

            if (MainFrameControl.CurrentSite.domain_enable_question)
            {
                _cmbActivity.Add(item2);
            }
            if (MainFrameControl.CurrentSite.domain_enable_messages)
            {
                _cmbActivity.Add(item3);
            }
            if (MainFrameControl.CurrentSite.domain_enable_poll)
            {
                _cmbActivity.Add(item4);
            }

            cmbActivity.ItemsSource = _cmbActivity;
            cmbActivity.SelectedIndex = 0;
        }

        private void ChatCreatePollTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The poll question placeholder is cleared on focus.
            if (ChatCreatePollTextBox.Text.Contains("What would you like to find out?"))
            {
                ChatCreatePollTextBox.Text = "";
                ChatCreatePollTextBox.Foreground = Brushes.Black;
            }
        }

        private void ChatCreatePollTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // A blank poll question gets the poll placeholder back in poll modes and the update
            // prompt otherwise.
            if (ChatCreatePollTextBox.Text.Trim() == "")
            {
                if (type == "CREATEAPOLL" || type == "MNUCREATEPOLLINTEAM")
                {
                    ChatCreatePollTextBox.Text = "What would you like to find out?";
                }
                else
                {
                    ChatCreatePollTextBox.Text = "What are you working on? Use @ to mention colleagues.";
                }
                ChatCreatePollTextBox.Foreground = Brushes.Gray;
            }
        }

        private void ChatCreatePollTextBox_PreviewDragEnter(object sender, DragEventArgs e)
        {

        }

        private void ChatCreatePollTextBox_PreviewDragOver(object sender, DragEventArgs e)
        {

        }

        private void ChatCreatePollTextBox_PreviewDrop(object sender, DragEventArgs e)
        {
            // A placeholder is cleared before a drop so it does not mix with the dropped text.
            if (ChatCreatePollTextBox.Text == "What would you like to find out?")
            {
                ChatCreatePollTextBox.Text = "";
                ChatCreatePollTextBox.Foreground = Brushes.Black;
            }
        }

        private void ChatCreatePollTextBox_Drop(object sender, DragEventArgs e)
        {
            // If the drop left the poll question blank, a grey placeholder returns.
            if (ChatCreatePollTextBox.Text.Trim() == "")
            {
                if (type == "CREATEAPOLL")
                {
                    ChatCreatePollTextBox.Text = "What would you like to find out?";
                }
                else
                {
                    ChatCreatePollTextBox.Text = "What are you working on? Use @ to mention colleagues.";
                }
                ChatCreatePollTextBox.Foreground = Brushes.Gray;
            }
        }

        private void ChatCreatePollTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-evaluates the share button as the poll question changes.
            IsSharePostEnable();
        }

        private void radDefault_Checked(object sender, RoutedEventArgs e)
        {
            // Default choices: hides the custom choice and vote panels, restores the 480-pixel
            // poll height, then adds 30 pixels when the panel holds more than two items and 100
            // when attachments exist. Example: a poll with one chip (panel count 2) and no
            // attachments stays at 480.
            stkpnlAllowVote.Visibility = Visibility.Collapsed;
            stkPanelCustomOption.Visibility = Visibility.Collapsed;

            // Checked first from the constructor, once SetActivityCombo has selected the first
            // activity.
            TeamOrFollowerMember selectedActivity = cmbActivity.SelectedItem as TeamOrFollowerMember;
            if (selectedActivity.ID == "4")
            {
                this.Height = 480;
                this.MaxHeight = 480;
                this.MinHeight = 480;
            }

            if (TeamWrapPanel.Items.Count > 2)
            {
                setWindowHeight(30);
            }

            if (stkAttach.Children.Count >= 1)
            {
                setWindowHeight(100);
            }
        }

        private void radCustom_Checked(object sender, RoutedEventArgs e)
        {
            // Custom choices: resets the choice placeholder, shows the vote and choice panels and
            // grows the window by 100 pixels.
            txtCustomOption.Text = "Choice 1, Choice 2, Choice 3, Choice 4, Choice 5, Choice 6, Choice 7, Choice 8, Choice 9, Choice 10";
            txtCustomOption.Foreground = Brushes.Gray;
            stkpnlAllowVote.Visibility = Visibility.Visible;
            stkPanelCustomOption.Visibility = Visibility.Visible;

            setWindowHeight(100);
        }

        private void chkEndDate_Checked(object sender, RoutedEventArgs e)
        {
            // The close date and hour can only be edited while an end date is requested.
            DateTimePicker1.IsEnabled = true;
            cmbTimePicker.IsEnabled = true;
        }

        private void chkEndDate_Unchecked(object sender, RoutedEventArgs e)
        {
            DateTimePicker1.IsEnabled = false;
            cmbTimePicker.IsEnabled = false;
        }

        private void chkAllowVote_Checked(object sender, RoutedEventArgs e)
        {
            // Allowing votes to change turns off and locks the comment option; unchecking it
            // unlocks comments without checking them again.
            if (chkAllowPostComment.IsChecked == true)
            {
                chkAllowPostComment.IsChecked = false;
            }
            chkAllowPostComment.IsEnabled = false;
        }

        private void chkAllowVote_Unchecked(object sender, RoutedEventArgs e)
        {
            chkAllowPostComment.IsEnabled = true;
        }

        private void txtCustomOption_LostFocus(object sender, RoutedEventArgs e)
        {
            // An emptied choice box gets the grey placeholder back.
            if (txtCustomOption.Text == string.Empty)
            {
                txtCustomOption.Text = "Choice 1, Choice 2, Choice 3, Choice 4, Choice 5, Choice 6, Choice 7, Choice 8, Choice 9, Choice 10";
                txtCustomOption.Foreground = Brushes.Gray;
            }
        }

        private void txtCustomOption_GotFocus(object sender, RoutedEventArgs e)
        {
            // The placeholder is cleared on focus so the user types into an empty box.
            if (txtCustomOption.Text == "Choice 1, Choice 2, Choice 3, Choice 4, Choice 5, Choice 6, Choice 7, Choice 8, Choice 9, Choice 10")
            {
                txtCustomOption.Text = string.Empty;
                txtCustomOption.Foreground = Brushes.Black;
            }
        }

        #endregion PollFormat

        private void cmbTimePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        public void setWindowHeight(int value)
        {
            // Moves Height, MinHeight and MaxHeight by the same amount so the window stays fixed
            // at its new height; e.g. a Height of 415 plus 30 becomes 445, and a negative value
            // shrinks it back.
            this.Height += value;
            this.MinHeight += value;
            this.MaxHeight += value;
        }

        #region EmojiMenu

        private void MenuItem_OnChatTextBox_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens an emoji popup placed at the chat box; EmojiBoard_Closed detaches the
            // selection handler when it closes.
            EmojiBoard h = new EmojiBoard
            {
                PlacementTarget = ChatTextBox
            };

            h.EmojiSelectedEvent += EmojiBoard_ChatTextBox_EmojiSelectedEvent;
            h.Closed += EmojiBoard_Closed;

            h.IsOpen = true;
        }

        private void EmojiBoard_Closed(object sender, EventArgs e)
        {
            // Detaching on close keeps a closed popup from inserting emoji.
            EmojiBoard boardForFrendList = sender as EmojiBoard;
            if (boardForFrendList != null)
            {
                boardForFrendList.EmojiSelectedEvent -= EmojiBoard_ChatTextBox_EmojiSelectedEvent;
            }

        }

        private void EmojiBoard_ChatTextBox_EmojiSelectedEvent(Object sender, EmojiSelectedEventArgs updateInformation)
        {
            SetEmojiInTextBox(ChatTextBox, updateInformation.EmojiSelectedMessage);
        }

        private static void SetEmojiInTextBox(RichTextBoxEx textBox, string emojiChar)
        {
            // A placeholder is replaced by a single space in black text before the emoji is added.
            if (textBox.Text.Contains("What are you working on? Use @ to mention colleagues.") || textBox.Text.Contains("Write your update in team") || textBox.Text.Contains("Type your message here") || textBox.Text.Contains("What's your question?") || textBox.Text.Contains("What would you like to find out?"))
            {
                textBox.Text = " ";
                textBox.Foreground = Brushes.Black;
            }

            if (!string.IsNullOrEmpty(emojiChar))
            {
                // The emoji is added as a new inline at the end of the paragraph that holds the
                // selection start, not at the caret itself; nothing is added when there is no such
                // paragraph.
                TextPointer caretPosition = textBox.Selection.Start;
                System.Windows.Documents.Paragraph currentParagraph = caretPosition.Paragraph;
                if (currentParagraph != null)
                {
                    currentParagraph.Inlines.Add(emojiChar);
                }
            }
        }

        #endregion
    }

}
