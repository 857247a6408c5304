/*
 * Shows the coauthors of the assigned OfficeDocument in a window. When the window loads,
 * SetCoAuthorDetails asks a Connector for the document's coauthor list using the site URL,
 * document ID and cookies. For each row of the returned "users" table it builds a photo Image from
 * a stream fetched through SoldaFen, and a CoauthorName control labelled with the row's name and
 * role. Each row is wrapped in a MyClass item, and the finished collection is bound to lstView.
 * OfficeDoc must be set before the window loads; if it is null, nothing is fetched. Any exception
 * is logged and the cursor is reset.
 */
using SeldaTra;
using OfficeConnectUI.MSOffice;
using OfficeConnectUI.UserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for Test.xaml
    /// </summary>
    public partial class Test : Window
    {
        /// <summary>
        /// Backing field for OfficeDoc; while it is null, SetCoAuthorDetails skips all work.
        /// </summary>
        OfficeDocument mobjOfficeDoc;
        /// <summary>
        /// Replaced by a new collection on each SetCoAuthorDetails run, so code holding the earlier
        /// reference still sees the old items.
        /// </summary>
        public ObservableCollection<MyClass> dataList = new ObservableCollection<MyClass>();
      
        public Test()
        {
            InitializeComponent();
        }
        /// <summary>
        /// One entry of lstView, pairing a photo with a ready-made name control and the user's
        /// integer id; SetCoAuthorDetails passes an empty role because the role text goes into the
        /// name control's lblType.
        /// </summary>
        public class MyClass
        {
            public System.Windows.Controls.Image photo
            { get; set; }
            public CoauthorName CoauthorNameControl
            { get; set; }
            public string role
            { get; set; }
            public int ID
            { get; set; }
            public MyClass(Image pstrPhoto, CoauthorName pstrCoauthorNameControl, string pstrRole, int pintId)
            {
                photo = pstrPhoto;
                CoauthorNameControl = pstrCoauthorNameControl;
                role = pstrRole;
                ID = pintId;
            }
        }
        public OfficeDocument OfficeDoc
        {
            get { return mobjOfficeDoc; }
            set { mobjOfficeDoc = value; }
        }
       public void SetCoAuthorDetails()
        {
            Connector mobjConnector = null;
            SiteOffice mobjSiteOffice = new SiteOffice();
            DateTime mobjBeginTimeVer1, mobjEndTimeVer1;
            DataSet mObjDataSet = null;
            DataTable ldtUserList = null;
            FenroDorSites objFenroDorSites = new FenroDorSites();

            try
            {

                if (OfficeDoc != null)
                {
                    mobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);

                    // The two timestamps bracket only the CoAuthorList call, and their difference
                    // is logged at DEBUG level as the request duration.
                    mobjBeginTimeVer1 = DateTime.Now;
                    Helper.WriteToLogFile("Start Coauthor List  : " + mobjBeginTimeVer1.ToString(), LoggingLevel.DEBUG);
                    mObjDataSet = mobjConnector.CoAuthorList(OfficeDoc.mobjProperties.objSite.URL, OfficeDoc.mobjProperties.ID, OfficeDoc.mobjProperties.objSite.Cookies);
                    mobjEndTimeVer1 = DateTime.Now;
                    Helper.WriteToLogFile("After CoauthorList response Difference : " + (mobjEndTimeVer1 - mobjBeginTimeVer1).ToString(), LoggingLevel.DEBUG);
                    Helper.WriteToLogFile("=========== After response CoAuthorList ==========", LoggingLevel.DEBUG);
                    // The DataSet indexer returns null for a missing table, so the Rows access
                    // below then throws and ends up in the catch, leaving lstView unbound.
                    ldtUserList = mObjDataSet.Tables["users"];

                    //Define New Observable Collection for Data
                    dataList = new ObservableCollection<MyClass>();
                    long img_size = 0;
                    for (int intRow = 0; intRow < ldtUserList.Rows.Count; intRow++)
                    {
                        string strSite = string.Empty;
                        System.Windows.Controls.Image imgPhoto = new System.Windows.Controls.Image();
                        UserControls.CoauthorName mCoauthorName = new UserControls.CoauthorName();
                        strSite = ldtUserList.Rows[intRow]["photo"].ToString();
                        // StreamSource must be assigned between BeginInit and EndInit; EndInit is
                        // where the image is loaded from the photo stream.
                        BitmapImage src = new BitmapImage();
                        src.BeginInit();
                        SoldaFen ObjSoldaFen = new SoldaFen(OfficeDoc.mobjProperties.objSite.URL, strSite);

                        string strResponse = string.Empty;
                        int resCode;

                        src.StreamSource = ObjSoldaFen.GetResponseStream("GET", "", OfficeDoc.mobjProperties.objSite.Cookies, out resCode, ref strResponse, out img_size);
                        src.EndInit();

                        imgPhoto.Source = src;
                        mCoauthorName.lblName.Content = ldtUserList.Rows[intRow]["name"].ToString();
                        mCoauthorName.lblType.Content = ldtUserList.Rows[intRow]["role"].ToString();
                        // A DBNull or non-numeric id throws here and aborts the whole loop; rows
                        // already collected are not shown, because ItemsSource is assigned only
                        // after the loop.
                        int intCoauthorID = Convert.ToInt32(ldtUserList.Rows[intRow]["id"]);

                        dataList.Add(new MyClass(imgPhoto, mCoauthorName, string.Empty, intCoauthorID));
                    }


                  
                   
                        // Bind .NET Observable Collection to control
                    lstView.ItemsSource = dataList;
                }
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  SetCoAuthorDetails " + objException.Message, LoggingLevel.INFORMATION, null, true);
                // Puts the cursor back to the arrow after a failure.
                this.Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Loading the window is what triggers the fetch, which runs on the UI thread.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetCoAuthorDetails();
             
        }
    }
}
