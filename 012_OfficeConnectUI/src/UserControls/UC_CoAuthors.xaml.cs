/*
 * Shows one co-author row inside the parent expander's co-author list and handles its mouse
 * actions. Hovering highlights the row and, if removal is allowed and the row is not the signed-in
 * site user, swaps the status text for a remove marker; leaving the row undoes this. Clicking the
 * marker asks the server, through a Connector built from the document's site, to remove the
 * co-author, and on success the expander reloads its co-author details. Clicking the author image
 * opens its path with the system shell. Hovering reads UC_ExpanderControl and the remove click
 * reads OfficeDoc, so the parent needs to assign both first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using SeldaTra;
using System.Diagnostics;
using OfficeConnectUI.MSOffice;
namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_CoAuthors.xaml
    /// </summary>
    public partial class UC_CoAuthors : UserControl
    {
        /// <summary>
        /// Backing field for OfficeDoc; the remove handler reads both this field and the property,
        /// which hold the same reference.
        /// </summary>
        OfficeDocument mobjOfficeDoc;
        /// <summary>
        /// passing parent access to uc_Expander
        /// </summary>
        public UC_Expander UC_ExpanderControl { get; set; }

        public OfficeDocument OfficeDoc
        {
            get
            {
                return mobjOfficeDoc;
            }
            set
            {
                mobjOfficeDoc = value;
            }
        }

        public UC_CoAuthors()
        {
            InitializeComponent();
        }
        #region Events
        private void lblName_GotFocus(object sender, RoutedEventArgs e)
        {

        }
        private void UserControl_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // If user is not owner of the document and he cannot remove the co-author then he will not see 'x' sign that allows to remove user
            if (Convert.ToString(lblCanRemove.Content).ToLower() == "true" &&
                UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.UserName != Convert.ToString(lblName.ToolTip))
            {
                // The status label is collapsed so the remove marker appears in its place.
                lblStatus.Visibility = System.Windows.Visibility.Collapsed;
                txtRemove.Visibility = System.Windows.Visibility.Visible;
                txtRemove.Cursor = System.Windows.Input.Cursors.Hand;
            }

            BrushConverter bc = new BrushConverter();
            // Light grey hover background, which the mouse-leave handler resets to transparent.
            this.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFF3F3F3");
        }
        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The marker is hidden on every leave, whether or not it was shown.
            txtRemove.Visibility = System.Windows.Visibility.Collapsed;
            if (lblStatus.Content == "currently editing...")
                lblStatus.Visibility = System.Windows.Visibility.Visible;
            this.Background = Brushes.Transparent;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Walks the expander's co-author items and returns false on every path, including when
        /// enumeration throws.
        /// </summary>
        private bool CheckPermission()
        {
            bool blnRetValue = false;
            try
            {

                foreach (object ChildControl in UC_ExpanderControl.lstCoauthor.Items)
                {
                    UC_CoAuthors objCoAuthor = new UC_CoAuthors();
                }




            }
            catch (Exception exc)
            {
                blnRetValue = false;
            }


            return blnRetValue;
        }

        #endregion

        private void txtRemove_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Connector objConnector = null;
            string strResult = string.Empty;
            try
            {
                // This 'currently editing...' will not appear on owner's comp. of the document because 
                // when doc is opened by owner, His id do not participate in getcoauthor call. , Owner's id is not in any of the element of getcoauthors's XML  
                if (lblStatus.Visibility != Visibility.Visible) 
                {
                    // The Connector targets the document's site URL and sends the document ID, the
                    // user id held in lblUserId and the site cookies.
                    objConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                    strResult = objConnector.RemoveCoAuthor(OfficeDoc.mobjProperties.ID, Convert.ToString(lblUserId.Content), mobjOfficeDoc.mobjProperties.objSite.Cookies);

                    // Only an exact "OK" reply refreshes the list; any other reply leaves the rows
                    // as they are.
                    if (strResult == "OK")
                    {
                        UC_ExpanderControl.SetCoAuthorDetails();
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure is only logged, and the row stays in place.
                Helper.WriteToLogFile("UC_CoAuthoers.xaml.cs -  lblStatus_MouseLeftButtonDown " + exc.Message, LoggingLevel.Error);
            }
        }

        private void imageAuthor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image colorDef = sender as Image;
                if (null != colorDef)
                {
                    string strPath = colorDef.DataContext as string;
                    if (!string.IsNullOrEmpty(strPath))
                    {
                        //to include cookies in photopath to give authorization access, only when it is on the document's site
                        Uri uriPath, uriSite;
                        if (OfficeDoc != null && OfficeDoc.mobjProperties != null
                            && Uri.TryCreate(strPath, UriKind.Absolute, out uriPath)
                            && Uri.TryCreate(OfficeDoc.mobjProperties.objSite.URL, UriKind.Absolute, out uriSite)
                            && Uri.Compare(uriPath, uriSite, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Cookies become the query if there is none; otherwise they are
                            // appended after "&".
                            if (!strPath.Contains("?"))
                                strPath = strPath + "?" + OfficeDoc.mobjProperties.objSite.Cookies;
                            else
                                strPath = strPath + "&" + OfficeDoc.mobjProperties.objSite.Cookies;
                        }

                        // The path is passed to the shell, which opens it with its default
                        // handler; any exception is swallowed.
                        System.Diagnostics.Process.Start(strPath);
                    }
                }
            }
            catch (Exception exc)
            {


            }
        }

    }
}
