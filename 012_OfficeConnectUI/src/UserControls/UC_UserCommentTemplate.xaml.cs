/*
 * Displays one user comment entry and handles its actions. The delete link asks for confirmation,
 * sends a delete request for the comment ID held in its DataContext using the document's site URL
 * and cookies, and reloads the owning UC_Comments list when the server answers "OK". Hovering
 * tints the background, and clicking the author image opens an absolute http or https link from
 * the image's Tag, appending the site cookies as a query when the link points at the document's
 * site. OfficeDoc and UC_Comments must be set before these handlers run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SeldaTra;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_UserCommentTemplate.xaml
    /// </summary>
    public partial class UC_UserCommentTemplate : UserControl
    {
        public UC_UserCommentTemplate()
        {
            InitializeComponent();
        }

        private UC_Comments mobjComments;

        public UC_Comments UC_Comments
        {
            get { return this.mobjComments; }
            set { this.mobjComments = value; }
        }

        private MSOffice.OfficeDocument mobjOfficeDoc;

        public MSOffice.OfficeDocument OfficeDoc
        {
            get { return this.mobjOfficeDoc; }
            set { this.mobjOfficeDoc = value; }
        }

        /// <summary>
        /// Goes up two levels of the logical tree, Parent and then its parent, and returns null if
        /// that element is not a Window.
        /// </summary>
        public Window GetParentWindow()
        {
            DependencyObject parent = this.Parent;
            parent = LogicalTreeHelper.GetParent(parent);
            Window parentWindow = parent as Window;
            return parentWindow;
        }

        private void txtRemoveComments_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            Connector objconnector = null;
            try
            {
                // The user's answer is not returned by this call; it is read from the static
                // ConnectorHelper.mstrResult after the call returns.
                ConnectorHelper.ShowMessage("Are you sure you want to delete this comment? ", "Delete Comment ", "YesNo", "Question", this.GetParentWindow(), "", false, false);
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    TextBlock objLink = (TextBlock)sender;
                    // The link's DataContext carries the comment ID sent to the delete call.
                    string strDataContext = objLink.DataContext.ToString();
                    // Null OfficeDoc, properties or site throw here; the exception is logged and
                    // nothing is deleted.
                    objconnector = new Connector(this.OfficeDoc.mobjProperties.objSite.URL);
                    string strXMLOut = objconnector.DeleteDocumentComment(strDataContext, this.OfficeDoc.mobjProperties.objSite.Cookies);
                    // Only a response of "OK", in any letter case, refreshes the comment list; any
                    // other reply leaves the list as it was.
                    if (strXMLOut.ToUpper() == "OK")
                    {
                        mobjComments.FillCommentsData();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_UserCommentTemplate.xaml.cs -  txtRemoveComments_MouseLeftButtonUp " + ex.Message, LoggingLevel.Major, null, true);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        private void uc_user_Comments_MouseEnter(object sender, MouseEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            // Converts the hex ARGB string to a brush on each mouse enter; MouseLeave returns the
            // background to transparent.
            this.Background = (Brush)(bc.ConvertFrom("#FFF3F3F3"));
        }

        private void uc_user_Comments_MouseLeave(object sender, MouseEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            this.Background = Brushes.Transparent;
        }

        private void imageAuthor_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Image imageCmdSender = sender as Image;
                if (imageCmdSender != null)
                {
                    string url = imageCmdSender.Tag as string;
                    Uri uriTarget;
                    // The Tag must parse as an absolute http or https URI, so other schemes are
                    // never handed to Process.Start.
                    if (!string.IsNullOrEmpty(url)
                        && Uri.TryCreate(url, UriKind.Absolute, out uriTarget)
                        && (uriTarget.Scheme == Uri.UriSchemeHttp || uriTarget.Scheme == Uri.UriSchemeHttps))
                    {
                        if (this.OfficeDoc != null && this.OfficeDoc.mobjProperties != null
                            && IsSiteUrl(uriTarget))
                        {
                            // Cookies go after "?" when the URL has no query yet, otherwise after
                            // "&" to extend the existing query.
                            if (!url.Contains("?"))
                            {
                                url = url + "?" + this.OfficeDoc.mobjProperties.objSite.Cookies;
                            }
                            else
                            {
                                url = url + "&" + this.OfficeDoc.mobjProperties.objSite.Cookies;
                            }
                        }

                        Uri uriProfile;
                        // The URL is checked again after the cookies are appended, because the
                        // added text could make it unparseable.
                        if (Uri.TryCreate(url, UriKind.Absolute, out uriProfile)
                            && (uriProfile.Scheme == Uri.UriSchemeHttp || uriProfile.Scheme == Uri.UriSchemeHttps))
                        {
                            // Hands the URL to the shell, which opens it with the default handler;
                            // any failure is swallowed by the empty catch.
                            System.Diagnostics.Process.Start(url);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// True when the URI has the same scheme, host and port as the document's site URL,
        /// compared case-insensitively; false when the site is null or its URL is not absolute.
        /// </summary>
        private bool IsSiteUrl(Uri uri)
        {
            Uri uriSite;
            return this.OfficeDoc.mobjProperties.objSite != null
                && Uri.TryCreate(this.OfficeDoc.mobjProperties.objSite.URL, UriKind.Absolute, out uriSite)
                && Uri.Compare(uri, uriSite, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
