/*
 * Asks for a folder name and creates that folder on the current site's server. btnOk_Click checks
 * the name against forbidden characters, then runs createFolder on a worker thread through the
 * delegate's BeginInvoke. createFolder calls FenroDorJsonConnector, reads the JSON reply as a
 * DataSet and hands the outcome back to the UI thread through Dispatcher.BeginInvoke into
 * UpdateUI. On success UpdateUI sets FileName and isFolderCreated and closes the window, so
 * callers read those after the dialog returns. MainFrameControl must be set before OK is pressed,
 * because both btnOk_Click and createFolder use it.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeldaTra;
using System.Text.RegularExpressions;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for AddFolderWindow.xaml
    /// </summary>
    public partial class AddFolderWindow : Window
    {
        /// <summary>
        /// OK validates and creates a folder only when this is true.
        /// </summary>
        private bool mblnIsFolder = false;
        public bool isFolderCreated = false;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        public MainFrame MainFrameControl
        {
            get;
            set;
        }

        public String FileName
        {
            get;
            set;
        }

        public string parentFolderID
        {
            get;
            set;
        }

        public string newFolderName
        {
            get;
            set;
        }

        public string newFolderID
        {
            get;
            set;
        }
        /// <summary>
        /// parentFolderID becomes the target folder passed to createFolder; newFolderID starts
        /// empty so it has a value even when creation fails.
        /// </summary>
        public AddFolderWindow( bool pblnIsFolder, Site currentSite = null , string folderID = null )
        {
            InitializeComponent();
            this.mblnIsFolder = pblnIsFolder;
            this.parentFolderID = folderID;
            newFolderID = String.Empty;
        }

        /// <summary>
        /// This overload leaves parentFolderID and newFolderID null.
        /// </summary>
        public AddFolderWindow( bool pblnIsFolder )
        {
            InitializeComponent();
            this.mblnIsFolder = pblnIsFolder;
        }

        private void btnOk_Click( object sender, RoutedEventArgs e )
        {
            btnOk.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.Wait;
            // The class matches ~ " # / % & * : < > ? { | }; the escaped quote and percent are
            // literal, so a backslash is not rejected, and "a:b" fails while "a b" passes.
            Regex regex = new Regex("[~\\\"#/\\%&*:<>?{|}]");

            if ( mblnIsFolder )
            {
                MessageWindow msgWindow;
                // The untrimmed text is tested; leading and trailing spaces pass and are removed
                // before the name is sent.
                if ( regex.IsMatch(txtFolderName.Text) )
                {
                    msgWindow = new MessageWindow( );
                    msgWindow.Show( "Failed to create a new folder. The folder name '" + txtFolderName.Text + "' contains invalid characters. Please use a different name. Invalid characters include:~#%&*:<>?{|}/\". The name can't begin or end with dot and cannot contain consecutive dots.", "Invalid Character in Name", "Ok", "Error" );
                    msgWindow.ShowDialog( );
                    txtFolderName.Focus();
                    btnOk.IsEnabled = true;
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    return;
                }
                //call for create folder
                this.newFolderName = txtFolderName.Text.Trim( );
                // The server call runs off the UI thread so the window stays responsive; OK stays
                // disabled until UpdateUI re-enables it on failure, which blocks double submits.
                DoWorkOneArgDelegate Del = new DoWorkOneArgDelegate( createFolder );
                Del.BeginInvoke( txtFolderName.Text.Trim( ), this.MainFrameControl.CurrentSite, null, null );
            }
        }
        /// <summary>
        /// Signature matches UpdateUI so the result can be marshalled through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void DoWorkDelegate( string pstrURL, string pstrFolderURL, String pstrFolderID );

        private delegate void DoWorkOneArgDelegate( string pstrFolderName, Site pObjSite);

        /// <summary>
        /// Runs on a worker thread; any failure, including a null site or a missing table or row,
        /// ends up as a message in strMessage rather than an exception.
        /// </summary>
        private void createFolder( string pstrFolderName, Site pobjSite)
        {
            string strURL = string.Empty;
            string strFolderURL = string.Empty;
            string strMessage = string.Empty;
            try
            {
            strURL = pobjSite.URL;
            strFolderURL = this.parentFolderID;
            FenroDorJsonConnector connectorClass = null;
            connectorClass = new FenroDorJsonConnector( strURL );
            string strJSONString = connectorClass.createFolder( pstrFolderName, strFolderURL );
            // Called after the request so the main frame can update its network state from the
            // latest reply.
            this.MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
            DataSet dsResponse = connectorClass.GetDataSetFromJSON( strJSONString );
            if ( dsResponse != null )
            {
                if ( dsResponse.Tables.Contains( "error" ) )
                {
                    DataTable errorTable = dsResponse.Tables[ "error" ];
                    // Only the first error row is read; its message becomes the text shown to the
                    // user.
                    string strMessageText = errorTable.Rows[ 0 ][ "message" ].ToString( );
                    if ( strMessageText != string.Empty )
                    {
                        strMessage = strMessageText;
                    }
                    else
                    {
                        strMessage = "Failed to create a new folder.";
                    }
                }
                else
                {
                    // Reached when the response has no "error" table; assumes a "folder" table
                    // with at least one row, otherwise the exception is caught below and reported
                    // as a failure.
                    this.newFolderID = dsResponse.Tables[ "folder" ].Rows[ 0 ][ "id" ].ToString( );
                }
            }
            }
            catch ( Exception ex )
            {
                // The exception text is appended to the generic failure text, giving for example
                // "Failed to create a new folder. " followed by the exception message.
                strMessage = "Failed to create a new folder. " + ex.Message;
            }
            // strMessage stays empty on success, and that is what UpdateUI tests to tell success
            // from failure. An error table whose first message is empty gets a generic message.
            this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new DoWorkDelegate( UpdateUI ), strMessage, new object[] { strFolderURL, newFolderID } );
        }

        /// <summary>
        /// Runs on the UI thread; a non-empty message keeps the dialog open for another attempt,
        /// and an empty one is treated as success.
        /// </summary>
        private void UpdateUI( String pstrErrorMesage, string pstrFolderURL, String pnewFolderID )
        {
            if ( pstrErrorMesage != string.Empty )
            {
                URLLookUpDictionary.GetMangoURL( pstrFolderURL );
                // The dialog title comes from the appTitle resource, not from the str_dortevan key
                // used elsewhere.
                string str_dortevan = resBundle.GetString( "CommonResourceBundle", "appTitle" );
                MessageWindow msgWindow = new MessageWindow( );
                msgWindow.Show( pstrErrorMesage, str_dortevan, "Ok", "Exclamation" );
                msgWindow.ShowDialog( );
                txtFolderName.Focus( );
                btnOk.IsEnabled = true;
            }
            else
            {
                // FileName is read again from the text box, trimmed the same way as the name that
                // was sent.
                this.FileName = txtFolderName.Text.Trim();
                this.isFolderCreated = true;
                this.Close( );
            }
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void btnCancel_Click( object sender, RoutedEventArgs e )
        {
            this.Close( );
        }

        /// <summary>
        /// Any non-empty text enables OK, including text made only of spaces.
        /// </summary>
        private void txtFolderName_TextChanged( object sender, TextChangedEventArgs e )
        {
            if ( txtFolderName.Text != string.Empty )
            {
                btnOk.IsEnabled = true;
            }
            else
            {
                btnOk.IsEnabled = false;
            }
        }

        /// <summary>
        /// OK starts disabled so an empty name cannot be submitted before the user types.
        /// </summary>
        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
            btnOk.IsEnabled = false;
            txtFolderName.Focus( );
        }
    }
}
