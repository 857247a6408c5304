/*
 * Shows the details of one OfficeDocument in a WPF window. The constructor starts GetDocumentInfo
 * on a thread-pool thread, so the network call does not block the UI. GetDocumentInfo fetches a
 * JSON string through Connector and then hands the rest to the UI thread through the Dispatcher.
 * On the UI thread the JSON becomes a DataSet. Its "file" table fills the title, preview, size and
 * date labels, and its "versions" and "statistics" tables add one panel per row. Two static
 * helpers turn Unix seconds into local time and byte counts into short text.
 */
using SeldaTra;
using OfficeConnectUI.MSOffice;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for DocumentInfo.xaml
    /// </summary>
    public partial class DocumentInfo : Window
    {
        /// <summary>
        /// Setting this after construction does not start another fetch.
        /// </summary>
        public OfficeDocument OfficeDoc
        {
            get { return mobjOfficeDoc; }
            set { mobjOfficeDoc = value; }
        }

        public DocumentInfo(OfficeDocument mobjOfficeDoc)
        {
            InitializeComponent();

            this.mobjOfficeDoc = mobjOfficeDoc;
            // The string argument is not read by GetDocumentInfo, so an empty string is passed.
            DoWorkOneArgDelegate fetchInfo = new DoWorkOneArgDelegate(GetDocumentInfo);

            // The callback runs off the UI thread. EndInvoke rethrows any exception raised in
            // GetDocumentInfo, and the message box is therefore posted through the Dispatcher.
            // Exceptions inside the UI work that GetDocumentInfo posts later are not caught here.
            fetchInfo.BeginInvoke("", ar =>
            {
                try
                {
                    fetchInfo.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { MessageBox.Show(ex.Message); }));
                }
            }, null);
        }
        private delegate void DoWorkOneArgDelegate(string EmailIDs);

         OfficeDocument mobjOfficeDoc = null;

         /// <summary>
         /// Only the Connector calls run on the background thread. Every control is touched inside
         /// the Dispatcher lambda, because WPF controls belong to the UI thread.
         /// </summary>
         public void GetDocumentInfo(string id)
         {
             Connector lobjConnector = null;
             lobjConnector = new Connector(mobjOfficeDoc.mobjProperties.objSite.URL);

             string lstrFilesJSON = lobjConnector.getDocumentInfoList(mobjOfficeDoc.mobjProperties.objSite.Cookies, mobjOfficeDoc.mobjProperties.ID);

             this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
             {
                  DataSet dscntrl = null;
            // An empty response, or one without a "file" table, leaves the fetching label visible
            // and the details hidden.
            if (lstrFilesJSON != string.Empty)
            {
                dscntrl = lobjConnector.GetDataSetFromJSON(lstrFilesJSON);

                if (dscntrl.Tables["file"] != null)
                {
                    lbldocinfofetching.Visibility = Visibility.Collapsed;
                    versionaccessinfo.Visibility = Visibility.Visible;

                    DataTable dtfile = dscntrl.Tables["file"];

                    // Each row overwrites the same labels, so the last row's values are the ones
                    // shown.
                    for (int iLoop = 0; iLoop < dtfile.Rows.Count; iLoop++)
                    {
                        lblTitle.Content = dtfile.Rows[iLoop]["filename"].ToString();

                        imgdoc.Source = Helper.GetBitmapImage(dtfile.Rows[iLoop]["preview_url"].ToString(), UriKind.RelativeOrAbsolute); 

                        lblsize.Content = FileSizeToWords(Convert.ToInt64(dtfile.Rows[iLoop]["size"]));
                        // Both lines show uploader_name.
                        DateTime objCreatedDT = GetDateTime(Convert.ToInt64(dtfile.Rows[iLoop]["created_at"].ToString()));
                        DateTime objUpdatedDT = GetDateTime(Convert.ToInt64(dtfile.Rows[iLoop]["updated_at"].ToString()));
                        lblcreated.Content = "Created: " + objCreatedDT.ToString("dd MMM yyyy") + ", " + dtfile.Rows[iLoop]["uploader_name"].ToString();
                        lblmodified.Content = "Modified: " + objUpdatedDT.ToString("dd MMM yyyy") + ", " + dtfile.Rows[iLoop]["uploader_name"].ToString();

                        // The versions and statistics tables are processed inside the per-file
                        // loop. With several file rows, their panels would be appended once per
                        // row.
                        if (dscntrl.Tables["versions"] != null)
                        {
                            DataTable dtversions = dscntrl.Tables["versions"];
                            for (int iLoop1 = 0; iLoop1 < dtversions.Rows.Count; iLoop1++)
                            {
                                StackPanel stkmain = new StackPanel();
                                stkmain.Orientation = System.Windows.Controls.Orientation.Vertical;
                                stkmain.Margin = new Thickness(5, 0, 5, 2);

                                Label lblversion = new Label();
                                lblversion.FontSize = 12;
                                lblversion.FontWeight = System.Windows.FontWeights.Bold;
                                // The last row is treated as the initial version and row 0 as the
                                // latest. With three rows, index 0 reads "(Latest)", index 1 has
                                // no suffix, and index 2 reads "(Initial version)". With a single
                                // row, the first test wins, so it reads "(Initial version)".
                                if (iLoop1 == (dtversions.Rows.Count - 1))
                                {
                                    lblversion.Content = "Version " + dtversions.Rows[iLoop1]["version_no"].ToString() + " (Initial version)";
                                }
                                else if (iLoop1 == 0)
                                {
                                    lblversion.Content = "Version " + dtversions.Rows[iLoop1]["version_no"].ToString() + " (Latest)";
                                }
                                else
                                {
                                    lblversion.Content = "Version " + dtversions.Rows[iLoop1]["version_no"].ToString();
                                }

                                Label lblmoduserinfo = new Label();
                                lblmoduserinfo.FontSize = 11;
                                lblmoduserinfo.Foreground = Brushes.DarkGray;
                                // The negative top margin pulls the grey detail line up under the
                                // bold title.
                                lblmoduserinfo.Margin = new Thickness(0, -10, 0, 0);
                                DateTime vDT = GetDateTime(Convert.ToInt64(dtversions.Rows[iLoop1]["updated_at"].ToString()));
                                lblmoduserinfo.Content = "Edited: " + vDT.ToString("hh.mm tt, dd MMM yyyy") + ", " + dtversions.Rows[iLoop1]["uploader_name"].ToString();

                                stkmain.Children.Add(lblversion);
                                stkmain.Children.Add(lblmoduserinfo);
                                stkmainversions.Children.Add(stkmain);
                            }
                        }
                        if (dscntrl.Tables["statistics"] != null)
                        {
                            DataTable dtaccess = dscntrl.Tables["statistics"];
                            for (int iLoop1 = 0; iLoop1 < dtaccess.Rows.Count; iLoop1++)
                            {
                                StackPanel stkmain = new StackPanel();
                                stkmain.Orientation = System.Windows.Controls.Orientation.Vertical;
                                stkmain.Margin = new Thickness(5, 0, 5, 2); 

                                Label lbltitle = new Label();
                                lbltitle.FontSize = 12;
                                lbltitle.FontWeight = System.Windows.FontWeights.Bold;
                                lbltitle.Content = dtaccess.Rows[iLoop1]["access_type"].ToString();

                                Label lbluserinfo = new Label();
                                lbluserinfo.FontSize = 11;
                                lbluserinfo.Foreground = Brushes.DarkGray;
                                lbluserinfo.Margin = new Thickness(0, -10, 0, 0);
                                DateTime vDT = GetDateTime(Convert.ToInt64(dtaccess.Rows[iLoop1]["access_time"].ToString()));
                                lbluserinfo.Content = "By " + dtaccess.Rows[iLoop1]["user_name"].ToString() + " on " + vDT.ToString("dd MMM yyyy hh.mm tt");

                                stkmain.Children.Add(lbltitle);
                                stkmain.Children.Add(lbluserinfo);
                                stkaccessinfo.Children.Add(stkmain);
                            }
                        }
                    }
                }
            }
              }));
         }

        /// <summary>
        /// Treats the input as seconds after 1 Jan 1970 UTC and converts the result to local time.
        /// For example, 86400 gives 2 Jan 1970 00:00 UTC, shown in the machine's time zone.
        /// </summary>
        public static DateTime GetDateTime(long pintUnixTimeStamp)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime vDT = dt.AddSeconds(pintUnixTimeStamp).ToLocalTime();
            return vDT;
        }

        /// <summary>
        /// Integer division truncates the result. 5,000,000 gives 4 MB (4.77 rounded down), 2048
        /// gives 2 KB, and exactly 1024 gives "1024 Bytes". 1,048,575 is not above the MB limit, so
        /// it shows as 1023 KB.
        /// </summary>
        public static string FileSizeToWords(long size)
        {
            string sizestr = string.Empty;
            if (size > 1048575)
            {
                long llSize = size / 1048575;
                sizestr = llSize.ToString() + " MB";
            }
            else if (size > 1024)
            {
                sizestr = (size / 1024).ToString() + " KB";
            }
            else
            {
                sizestr = size.ToString() + " Bytes";
            }
            return sizestr;
        }
    }
}
