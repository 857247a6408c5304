/*
 * Shows a window that fetches a folder-sync list from the account's server and displays it as a
 * checkable tree with an icon for each folder type. On load, the saved account and login state are
 * read into CurrentSite and Constants.COOKIE, then SendRequest runs on a background thread.
 * SendRequest turns the server's JSON reply into XML, loads it into a DataSet, and hands it to
 * CreateTree on the UI thread. A DispatcherTimer can re-run SendRequest while
 * Constants.loggedInState is 1. HeaderToImageConverter picks each tree node's image from the
 * node's Type and privacyType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Newtonsoft.Json;
using SeldaTra;
using System.Globalization;
using Polenter.Serialization;

namespace BrisaTix
{
    /// <summary>
    /// Interaction logic for FolderTree.xaml
    /// </summary>
    public partial class FolderTree : Window
    {
        /// <summary>
        /// Re-runs SendRequest every 5 seconds while enabled. SendRequest starts it after a fetch
        /// and stops it once the reply has been handled on the UI thread.
        /// </summary>
        public DispatcherTimer GetFolderSyncTimer;
        /// <summary>
        /// Filled by GetSite during Window_Loaded. SendRequest reads its URL, so it must be set
        /// before the first request.
        /// </summary>
        public Site CurrentSite;
        /// <summary>
        /// Holds the DataSet from the most recent successful reply. It is replaced with a new
        /// DataSet on each reply.
        /// </summary>
        DataSet ldsListData;
        
        public FolderTree()
        {
            InitializeComponent();

            // The timer is created here but not started. Only SendRequest starts it, so no tick
            // can happen before the first request has returned.
            GetFolderSyncTimer = new DispatcherTimer();
            GetFolderSyncTimer.Interval = TimeSpan.FromMilliseconds(5000);
            GetFolderSyncTimer.Tick += GetFolderSyncTimer_Tick;

        }

        /// <summary>
        /// Runs on the UI thread. It issues a new request only when Constants.loggedInState is 1.
        /// For any other state, the tick does nothing and the timer keeps running.
        /// </summary>
        void GetFolderSyncTimer_Tick(object sender, EventArgs e)
        {
            try
            {
              Helper.WriteToLogFile("Inside GetFolderSyncTimer_Tick ----", LoggingLevel.Debug);
                if (Constants.loggedInState == 1)
                {
                    //Stop the timer and start working.
                    GetFolderSyncTimer.Stop();
                    GetFolderSyncTimer.IsEnabled = false;
                  
                    // BeginInvoke on the delegate runs SendRequest on a thread-pool thread, so the
                    // network call does not block the UI.
                    DoWorkDelegate d = new DoWorkDelegate(this.SendRequest);
                    d.BeginInvoke(null, null);

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetNotificationTimer_Tick " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Unhooking Tick and disabling the timer stops a pending tick from starting a request
        /// after the window has closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (GetFolderSyncTimer != null)
            {
                GetFolderSyncTimer.Tick -= GetFolderSyncTimer_Tick;
                GetFolderSyncTimer.IsEnabled = false;
            }
        }

        /// <summary>
        /// Copies every account field onto a new Site, stores it in CurrentSite, and returns it.
        /// For a null document it returns null and leaves CurrentSite unchanged.
        /// </summary>
        public Site GetSite(AccountDocument mobjAccDocument)
        {

            if (mobjAccDocument != null)
            {

                CurrentSite = new Site();
                CurrentSite.URL = mobjAccDocument.pstrURL;
                CurrentSite.AuthenticationKey = mobjAccDocument.pstrAuthenticationKey;
                CurrentSite.Cookies = mobjAccDocument.pstrCookies;
                // Also writes the cookie to the shared Constants.COOKIE. SendRequest sends that
                // value with the folder list request, not CurrentSite.Cookies.
                Constants.COOKIE = mobjAccDocument.pstrCookies;
                CurrentSite.CurrentSiteNavigationPath = mobjAccDocument.pstrURL;
                CurrentSite.Domain = mobjAccDocument.pstrDomain;

                CurrentSite.isADDomain = mobjAccDocument.pblnisAD;

                CurrentSite.isblnemployeeInvitationFlag = mobjAccDocument.pblnemployeeInvitFlag;

                CurrentSite.isblnemployeeModeratorFlag = mobjAccDocument.pblnemployeeModeratorFlag;


                CurrentSite.isInviteSetting = mobjAccDocument.pblnIsInviteSetting;

                CurrentSite.isFenroDorite = mobjAccDocument.pblnisFenroDorite;

                CurrentSite.Name = mobjAccDocument.pstrName;
                CurrentSite.Password = mobjAccDocument.pstrPassword;

                CurrentSite.pushURL = mobjAccDocument.ppushURL;

                // A missing secondary push URL becomes an empty string, so code reading
                // Site.secondaryPushUrl gets "" rather than null.
                if (mobjAccDocument.psecondaryPushUrl != null)
                {
                    CurrentSite.secondaryPushUrl = mobjAccDocument.psecondaryPushUrl;
                }
                else
                {
                    CurrentSite.secondaryPushUrl = "";
                }
                
                CurrentSite.Rank = mobjAccDocument.pintRank;
                CurrentSite.SessionID = mobjAccDocument.pSessionID;
                CurrentSite.Status = mobjAccDocument.pblnStatus;
                CurrentSite.UserID = mobjAccDocument.pstrUserID;
                CurrentSite.UserName = mobjAccDocument.pUserName;


                CurrentSite.UserPhoto = mobjAccDocument.puserPhoto;

                CurrentSite.UserPrimaryID = mobjAccDocument.pUserPrimaryID;

                return CurrentSite;

            }
            return null;
        }

        
        /// <summary>
        /// A parameterless signature that matches SendRequest. It is used to run SendRequest
        /// asynchronously from both Window_Loaded and the timer tick.
        /// </summary>
        private delegate void DoWorkDelegate();
        /// <summary>
        /// Checks that an account is configured and that the user is logged in. If either check
        /// fails, it shows a message, launches the main client, and closes. Otherwise it starts the
        /// first folder fetch.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            bool blnErrorOccured = false;
            AccountDocument documentDetails = null;
            // The false argument is passed through to AccountConfiguration as is.
            // GetDocumentDetails returns the stored account, or null when none exists.
            AccountConfiguration accountConfiguration = new AccountConfiguration(false);
            if (accountConfiguration != null)
            {
                //Get the account details.
                documentDetails = accountConfiguration.GetDocumentDetails();

                //Set the Current Site
                if (documentDetails != null)
                {
                    CurrentSite = GetSite(documentDetails);

                }
            }


          

            //Check if account exists.
            if (documentDetails == null)
            {
                ConnectorHelper.ShowMessage("No account configured. Add account to save documents.", "FenroDor for Windows",
                "OK", "Error", this, "");
                blnErrorOccured = true;
            }

            //Check if Logged In
            DocumentConfiguration documentConfiguration = new DocumentConfiguration();
            Document document = documentConfiguration.GetDocumentDetails();

            // The login check is skipped once the account check has failed, so only one message is
            // shown. A null Document is not treated as logged out.
            if (!blnErrorOccured && document != null && document.LoggedInState == 0)
            {
                ConnectorHelper.ShowMessage("Please login to save documents.", "FenroDor for Windows",
                "OK", "Error", this, "");
                blnErrorOccured = true; 
            }

            

            // When a check fails, the window closes before any request is sent. Returning here
            // keeps SendRequest from running with a null CurrentSite.
            if (blnErrorOccured)
            {
                Helper.launchFenroDorClientApplication();
                this.Close();
                return;
            }

            DoWorkDelegate d = new DoWorkDelegate(this.SendRequest);
            d.BeginInvoke(null, null);
        }

       

        /// <summary>
        /// Send Request for getting folder syn list
        /// </summary>
        private void SendRequest()
        {
              // Runs on a background thread. Every UI action, whether building the tree or showing
              // an error, is marshalled back through Dispatcher.BeginInvoke. Any failure leads to
              // the same connection-error message and closes the window.
              try
            {

               

                // CurrentSite.URL picks the server. If CurrentSite is null, the resulting
                // exception goes to the outer catch and shows the connection error.
                JSONConnector.FenroDorJsonConnector fenroDorJsonConnector = new JSONConnector.FenroDorJsonConnector(CurrentSite.URL);
                string messagesJSONString = fenroDorJsonConnector.GetFolderSyncList(Constants.COOKIE, null);

                // Started right after the fetch returns. The UI callback below stops it again, so
                // the timer only runs in the gap before that callback executes.
                GetFolderSyncTimer.Start();

                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    GetFolderSyncTimer.Stop();
                    string result = messagesJSONString;

                    // Treats an empty reply or the literal text ERROR in any letter case as a
                    // failure. For example, "error" becomes "ERROR" after ToUpper and takes the
                    // else branch.
                    if (!string.IsNullOrEmpty(result) && result.ToUpper() != "ERROR")
                    {

                      try
                      {
                          ldsListData = new DataSet();
                        // Newtonsoft wraps the JSON in a single "root" element, so the result is
                        // valid XML even when the JSON has several top-level properties.
                        var newXml = JsonConvert.DeserializeXmlNode(result, "root");       

                        // GetXmlString supplies the XML that DataSet.ReadXml parses into one table
                        // per repeating element. CreateTree then reads those tables.
                        ldsListData.ReadXml(JSONConnector.FenroDorJsonConnector.GetXmlString(newXml));
                        
                        this.CreateTree(ldsListData);
                      }
                      catch (Exception ex)
                      {
                          // Parse and tree-building failures are logged before the user sees the
                          // same message as a server failure. The window then closes.
                          Helper.WriteToLogFile("SendRequest ==" + ex.Message, LoggingLevel.Error, null, true);
                          string parseErrorMessage = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.yourdomain.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                          ConnectorHelper.ShowMessage(parseErrorMessage, "FenroDor for Windows",
                              "OK", "Error", this, "");
                          this.Close();
                      }
                       


                    }
                    else
                    {
                        string errorMessage = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.yourdomain.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                        ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows",
                            "OK", "Error", this, "");
                        this.Close();
                    }
                }), new object[] { });


            }
            catch (Exception ex)
            {
                // Exceptions from the connector or the timer on the background thread land here.
                // The message box and Close must run on the UI thread, so they are dispatched.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    string errorMessage = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.yourdomain.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                    ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows",
                        "OK", "Error", this, "");
                    this.Close();
                }), new object[] { });
            }
        
        }

        /// <summary>
        /// Builds the node list from the DataSet through TreeViewModel.SetTree, starting with a
        /// null parent. Errors are logged only, which leaves the tree empty.
        /// </summary>
        private void CreateTree(DataSet ldsListData)
        {
            try
            {
              List<TreeViewModel> items= TreeViewModel.SetTree(ldsListData, null);
                // Assigning ItemsSource is queued rather than done inline. Even when CreateTree is
                // already on the UI thread, the binding happens after the current dispatcher
                // callback finishes.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    treeView.ItemsSource = items;
                }), new object[] { });
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateTree ==" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

  

      

        /// <summary>
        /// Number of rows in the table returned by TreeViewModel.GetTree, refreshed on every check
        /// or uncheck. If GetTree returns null, the previous count is kept.
        /// </summary>
        public int Foldercounter { get; set; }

        /// <summary>
        /// Recounts the rows from TreeViewModel.GetTree after a checkbox is ticked.
        /// </summary>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                

                DataTable checkedFolder= TreeViewModel.GetTree();

                if (checkedFolder != null && checkedFolder.Rows != null)
                {
                    Foldercounter = checkedFolder.Rows.Count;
                }

                // Marking the routed event handled stops it from bubbling to parent tree items and
                // recounting again for the same click.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("checkBox_Checked ex=" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Recounts the rows from TreeViewModel.GetTree after a checkbox is cleared, the same way
        /// as checkBox_Checked.
        /// </summary>
        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
           

            try
            {
           

               DataTable checkedFolder= TreeViewModel.GetTree();

               if (checkedFolder != null && checkedFolder.Rows != null)
               {
                   Foldercounter = checkedFolder.Rows.Count;
               }
                // Marks the event handled, as in checkBox_Checked, so an uncheck is counted once.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("checkBox_Unchecked ex=" + ex.Message, LoggingLevel.Error, null, true);
            }
        }



        private void btnNewFolder_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
        }

       
    }



    /// <summary>
    /// Chooses a folder image for each TreeViewModel bound to it. Anything that is not a
    /// TreeViewModel yields null, so no image is shown.
    /// </summary>
    [ValueConversion(typeof(string), typeof(bool))]
    public class HeaderToImageConverter : IValueConverter
    {
        /// <summary>
        /// A shared instance that XAML can reference statically. The converter keeps no state
        /// between calls.
        /// </summary>
        public static HeaderToImageConverter Instance =
           new HeaderToImageConverter();

        #region IValueConverter Members

        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TreeViewModel)
            {
                TreeViewModel viewModel = (TreeViewModel)value;


                try
                {
                    // The Type match ignores case. A null Type throws inside the try and ends with
                    // a null image. "G" reuses the P folder image, and any unlisted Type falls
                    // through to the default folder image.
                    switch (viewModel.Type.ToUpper())
                    {
                        case "ROOT":
                            return Helper.GetBitmapImage("/BrisaTix;component/Resources/MFolder.png", UriKind.Absolute);
                        case "I":
                            return Helper.GetBitmapImage("/BrisaTix;component/Resources/IFolder.png", UriKind.Absolute);
                        case "A":
                            return Helper.GetBitmapImage("/BrisaTix;component/Resources/AFolder.png", UriKind.Absolute);
                        case "P":
                            return Helper.GetBitmapImage("/BrisaTix;component/Resources/PFolder.png", UriKind.Absolute);
                        case "G":
                            return Helper.GetBitmapImage("/BrisaTix;component/Resources/PFolder.png", UriKind.Absolute);
                        case "D":
                            return Helper.GetBitmapImage("/BrisaTix;component/Resources/DFolder.png", UriKind.Absolute);
                        // For "U", privacyType picks the image: "S" gives the R image, "R" gives
                        // the W image, and anything else, including null, gives the U image.
                        case "U":
                            if (viewModel.privacyType != null && viewModel.privacyType.ToUpper() == "S")
                                return Helper.GetBitmapImage("/BrisaTix;component/Resources/RFolder.png", UriKind.Absolute);
                            else
                                if (viewModel.privacyType != null && viewModel.privacyType.ToUpper() == "R")
                                    return Helper.GetBitmapImage("/BrisaTix;component/Resources/WFolder.png", UriKind.Absolute);
                                else
                                    return Helper.GetBitmapImage("/BrisaTix;component/Resources/UFolder.png", UriKind.Absolute);
                        // "V" follows the same mapping as "U", except that privacyType "G" gives
                        // the P image.
                        case "V":

                            if (viewModel.privacyType != null && viewModel.privacyType.ToUpper() == "S")
                                return Helper.GetBitmapImage("/BrisaTix;component/Resources/RFolder.png", UriKind.Absolute);
                            else
                                if (viewModel.privacyType != null && viewModel.privacyType.ToUpper() == "R")
                                    return Helper.GetBitmapImage("/BrisaTix;component/Resources/WFolder.png", UriKind.Absolute);
                                else
                                    if (viewModel.privacyType != null && viewModel.privacyType.ToUpper() == "G")
                                        return Helper.GetBitmapImage("/BrisaTix;component/Resources/PFolder.png", UriKind.Absolute);
                                    else
                                        return Helper.GetBitmapImage("/BrisaTix;component/Resources/UFolder.png", UriKind.Absolute);

                        case "R":
                        case "W":
                            return Helper.GetBitmapImage("/BrisaTix;component/Resources/WFolder.png", UriKind.Absolute);
                        case "O":
                            return Helper.GetBitmapImage("/BrisaTix;component/Resources/folder_opportunity.png", UriKind.Absolute);
                        default:
                            return Helper.GetBitmapImage("/BrisaTix;component/Resources/folder.png", UriKind.Absolute);

                    }
                }
                catch (Exception ex) { Console.WriteLine("Exception Ex__" + ex.Message); }

            }

            // Reached when the value is not a TreeViewModel or when loading an image threw, since
            // the exception is only written to the console.
            return null;
        }

        /// <summary>
        /// The binding is one-way. Writing a value back from the image to the source is rejected.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }

        #endregion
    }
}
