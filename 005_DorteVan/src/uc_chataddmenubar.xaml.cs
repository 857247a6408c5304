/*
 * Runs the header bar above the chat colleagues list: closing the colleague view, cancelling
 * search, opening the invite window and refreshing the list. Only one invite window exists at a
 * time; it is kept in invitecall, reused while open and cleared in its Closed handler. The refresh
 * first decides whether the colleague list should auto-fetch Outlook contacts, then shows the
 * waiting animation and starts createChatList asynchronously. Every handler goes through
 * MainFrameControl, so it must be assigned before any of them runs.
 */
using DorteVan.WPFWindow;
using SeldaTra;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
namespace DorteVan
{
    public partial class UC_ChatAddMenuBar : UserControl
    {

        /// <summary>
        /// Back-reference to the hosting MainFrame, exposed through MainFrameControl.
        /// </summary>
        private MainFrame mobjMainFrameControl;
        public bool autoFetchContact_Outlook = false;
        public bool fetchOutlookContactsFromInviteScreen;

        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        /// <summary>
        /// Shared ResourceBundle instance taken from GetInstance.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// InitializeComponent must run first so the named elements exist before InitStrings writes
        /// to them.
        /// </summary>
        public UC_ChatAddMenuBar()
        {
            this.InitializeComponent();
            refreshResourceBundleUI();
            InitStrings();
        }
        private void InitStrings()
        {
            // The default profile label is shown until MainFrame.setProfileLableAsPerDomainSettings
            // puts in the site's own.
            lblColleagues.Text = "Colleagues & Teams";
            mnuInviteColleagues.Header = "Invite Colleagues";
        }

        /// <summary>
        /// Collapses the three colleague panels, resets selectedChatScreen to 0 and cancels any
        /// footer search.
        /// </summary>
        public void imgCancelColleagueView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainFrameControl.chatMenuBar.Visibility = Visibility.Collapsed;
            MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Collapsed;
            MainFrameControl.chatAddMenuBar.Visibility = Visibility.Collapsed;
            MainFrameControl.selectedChatScreen = 0;
            MainFrameControl.footerUserControl.CancelSearch();
            
        }

        private void imgCancelSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainFrameControl.footerUserControl.CancelSearch();
        }

        /// <summary>
        /// The sender is read as a string link id; UI clicks and imgInviteCollegaue pass a
        /// non-string or null sender, which opens a new window on the Outlook tab.
        /// </summary>
        public void mnuInviteColleagues_Click(object sender, RoutedEventArgs e)
        {
            if (invitecall == null)
            {
                string pstrLinkID = sender as string;

                if (pstrLinkID != null && pstrLinkID != string.Empty)
                {
                    invitecall = new WPFWindow.InviteColleagues(MainFrameControl, pstrLinkID);
                    // The Closed handler clears invitecall, so the next click creates a fresh
                    // window.
                    invitecall.Closed += invitecall_Closed;
                     invitecall.Show();
                }
                else
                {
                    invitecall = new WPFWindow.InviteColleagues(MainFrameControl, "Outlook");
                    invitecall.Closed += invitecall_Closed;
                    invitecall.Show();
                    
                }
            }
            else
            {
                // When the window is already open it is brought forward, and its tab changes only
                // when a non-empty link id is supplied.
                invitecall.Activate();
                invitecall.Show();
                string pstrLinkID = sender as string;

                if (pstrLinkID != null && pstrLinkID != string.Empty)
                {
                    invitecall.DefaultSelectedTab = pstrLinkID;
                    invitecall.SetDefaultSelectedTab();
                }
            }
        }
        private void ShowInviteColleagues()
        {           
        }

        /// <summary>
        /// Unsubscribes before Dispose and then nulls the field, so a closed window is never
        /// reused.
        /// </summary>
        private void invitecall_Closed(object sender, EventArgs e)
        {
            invitecall.Closed -= invitecall_Closed;
            invitecall.Dispose();
            invitecall = null;
        }

        /// <summary>
        /// A null e marks a programmatic call, which uses the time-based Outlook rule; a real click
        /// with fetching enabled forces an auto-fetch. Both paths apply only for Office version 14
        /// or later and for users with the invitation flag or userType "S".
        /// </summary>
        public void imgRefresh_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Constants.MSOFFICE_VERSION >= 14)
                {
                        if (MainFrameControl.CurrentSite.isblnemployeeInvitationFlag || MainFrameControl.CurrentSite.userType == "S")
                        {

                            if (e == null && MainFrameControl.fetchOutlookContactsFlag && !MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook)
                            {                                
                                // timeLastOutlookFetch holds DateTime ticks as a string; a
                                // non-numeric value makes Convert.ToInt64 throw, which the catch
                                // below logs.
                                string lastFetch = DocUserConfig.document.timeLastOutlookFetch;
                                if (lastFetch != null && lastFetch != string.Empty)
                                {
                                    DateTime pdtTimeStampLastSent = new DateTime(Convert.ToInt64(lastFetch));
                                    DateTime dtCurrent = DateTime.Now;
                                    TimeSpan timeSpanData = dtCurrent.Subtract(pdtTimeStampLastSent);
                                    // Days counts whole days, so 23 hours 59 minutes since the
                                    // last fetch gives 0 and no auto-fetch, while 24 hours gives
                                    // 1.
                                    if (timeSpanData.Days >= 1)
                                    {
                                        MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook = true;
                                    }
                                    else
                                    {
                                        MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook = false;
                                    }
                                }
                                else
                                {
                                    // With no recorded fetch time, an auto-fetch is always
                                    // requested.
                                    MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook = true;
                                }
                            }
                            else if (e != null && MainFrameControl.fetchOutlookContactsFlag)
                            {
                                MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook = true;
                            }
                        }
                }

                // BeginInvoke runs createChatList on a thread-pool thread without a callback, so
                // the list is disabled and the waiting animation started before it begins.
                UpdateChatColleagueUIDelegate updater = new UpdateChatColleagueUIDelegate(MainFrameControl.chatColleaguesListControl.createChatList);

                MainFrameControl.collapseNetworkUnavailableGrid();

                MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Collapsed;

                MainFrameControl.gridChatFetchWaitingAnimation.Visibility = Visibility.Visible;

                MainFrameControl.chatColleaguesListControl.IsEnabled = false;
                MainFrameControl.showAnimationTimer.Start();

                updater.BeginInvoke(null, null);

                GoogleAnalyticsLogger.LogEvent("Colleagues List", "Manual Refresh");
            }
            catch (Exception e1)
            {
                Helper.WriteToLogFile("ChatScreen.imgRefresh_MouseLeftButtonUp():- " + e1.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        private delegate void UpdateChatColleagueUIDelegate();
        public void refreshResourceBundleUI()
        {
        }

        /// <summary>
        /// The null sender opens a new window on the Outlook tab, or reactivates an open window
        /// without changing its tab.
        /// </summary>
        private void imgInviteCollegaue_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mnuInviteColleagues_Click(null, null);
        }
        private void imgRefresh_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---8",LoggingLevel.Error);
            // Both arguments are null, so this path takes the time-based Outlook fetch rule rather
            // than forcing a fetch.
            imgRefresh_MouseLeftButtonUp(null, null);
        }


        /// <summary>
        /// Null whenever no invite window is open.
        /// </summary>
        public DorteVan.WPFWindow.InviteColleagues invitecall;
    }


}
