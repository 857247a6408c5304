/*
 * Shows the integrations available for a chat conversation. The constructor shows a progress bar
 * and starts a background thread that fetches the integration list as JSON for the conversation id
 * and parses it into a DataSet. Building the list and showing errors both run back on the UI
 * thread through the chat screen's Dispatcher. Only rows marked enabled for the domain are listed,
 * and the group flag decides whether each item shows as enabled. Configure opens the site's
 * settings page for the conversation in the default browser and closes the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SeldaTra;
using System.Data;
using System.Diagnostics;
using System.Threading;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for Intergrations.xaml
    /// </summary>
    public partial class Intergrations : Window
    {
        private ChatScreen chatScreen = null;

        public Intergrations(ChatScreen chatScreen)
        {
            InitializeComponent();

            this.chatScreen = chatScreen;
            this.progressBar.Visibility = Visibility.Visible;
            this.gridIntegration.Visibility = Visibility.Hidden;
            // The fetch runs off the UI thread so the window can open at once; nothing here ever
            // hides the progress bar if the fetch or parse fails.
            Thread t = new Thread(delegate () { this.GetInterations(); });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }
        private void GetInterations()
        {
            try
            {
                // Both the connector address and the conversation id come from the chat screen, so
                // it must already have a current site and a conversation.
                FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                string rawResponse = fenroDorJsonConnector.GetIntegrations(chatScreen.conversation.id);
                DataSet dt = fenroDorJsonConnector.GetDataSetFromJSON(rawResponse);
                string SuccessorErrormsg = string.Empty;
                // A null DataSet or one without an "integrations" table leaves the message text
                // set, and the message block below then shows it on the chat screen.
                if (dt != null)
                {
                    if (dt.Tables.Contains("integrations"))
                    {
                        chatScreen.Dispatcher.Invoke(new UpdaterDelegate(delegate ()
                        {
                            this.SetData(dt);
                        }));
                    }
                    else
                    {
                        SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";
                    }
                }
                else
                {
                    SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";
                }

                // Runs on every completed fetch, but only shows the message grid, with its hide
                // timer, when an error text was set.
                chatScreen.Dispatcher.Invoke(new UpdaterDelegate(delegate ()
                {
                    if (SuccessorErrormsg != string.Empty)
                    {
                        chatScreen.txtChatMessage.Text = SuccessorErrormsg;
                        chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                        chatScreen.ChatMessageGridHideTimer.Start();
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Intergrations.cs GetInterations :: " + ex.Message, LoggingLevel.Exception);
            }
        }

        private void SetData(DataSet dt)
        {
            try
            {
                if (dt.Tables.Contains("integrations"))
                {
                    DataTable ds = dt.Tables["integrations"];
                    // Convert.ToBoolean throws on a missing or unconvertible flag, which ends the
                    // loop; the rows after it are not added and the progress bar stays visible.
                    foreach (DataRow dr in ds.Rows)
                    {
                        string name = dr["name"].ToString();
                        // The image path from the row is appended to the site URL, and GetItem
                        // adds a scheme if neither one is present.
                        string image = chatScreen.MainFrameControl.CurrentSite.URL + dr["image"].ToString();
                        string desc = dr["desc"].ToString();
                        bool domainIntergration = Convert.ToBoolean(dr["domain_enabled"]);
                        bool enable = Convert.ToBoolean(dr["group_enabled"]);
                        if (domainIntergration)
                        {
                            this.GetItem(name, desc, image, enable);
                        }
                    }
                    progressBar.Visibility = Visibility.Collapsed;
                    this.gridIntegration.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Intergrations.cs SetData :: " + ex.Message, LoggingLevel.Exception);
            }

        }

        public void GetItem(string name, string description, string image, bool enable)
        {
            try
            {
                UC_Integrations control = new UC_Integrations(this);
                control.name.Text = name;
                control.desc.Text = description;
                if (!image.Contains("https://") && !image.Contains("http://"))
                    image = "https://" + image;

                // An address that still cannot be parsed throws here, and the handler below logs
                // it, so that item is never added.
                control.image.Source = new BitmapImage(new Uri(image, UriKind.Absolute));
                if (enable)
                    control.gridEnable.Visibility = Visibility.Visible;

                listIntergration.Children.Add(control);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Intergrations.cs GetItem :: " + ex.Message, LoggingLevel.Exception);
            }
        }

        private void Configure(object sender, RoutedEventArgs e)
        {
            try
            {
                string settingPage = chatScreen.MainFrameControl.CurrentSite.URL + "/ce/pulse/user/teams/group/external_systems?project_id=" + chatScreen.conversation.id;
                if (!settingPage.Contains("https://") && !settingPage.Contains("http://"))
                    settingPage = "https://" + settingPage;

                // Opens the address with the system's default handler; the window closes only if
                // that call succeeds.
                System.Diagnostics.Process.Start(settingPage);
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Intergrations.cs Configure :: " + ex.Message, LoggingLevel.Exception);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private delegate void UpdaterDelegate();
    }
}
