/*
 * A dialog that shows a document's private and public share links and lets the user copy them or
 * open the document's site link. The caller sets OfficeDoc and objOfficeApplication before the
 * window loads. Window_Loaded reads the links from OfficeDoc.mobjProperties and hides the group
 * box of any link that is empty. The copy buttons pass the work to OfficeDoc, and the hyperlink
 * builds its URL from the application's current document.
 */
namespace  OfficeConnectUI
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using Microsoft.Win32;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Windows.Controls.Primitives;
    using SeldaTra;
    using OfficeConnectUI.MSOffice;
    using OfficeUtility;
    using System.Windows.Interop; 


    /// <summary>
    /// Interaction logic for ShareDocumentWindow.xaml
    /// </summary>
    public partial class ShareDocumentWindow : Window
    {
        OfficeApplication mOfficeApplication;
        OfficeDocument mobjOfficeDoc;

        public OfficeApplication objOfficeApplication
        {
            get { return mOfficeApplication; }
            set { mOfficeApplication = value; }
        }

        public OfficeDocument OfficeDoc
        {
            get { return mobjOfficeDoc; }
            set { mobjOfficeDoc = value; }
        }

        public ShareDocumentWindow()
        {
            InitializeComponent();
            // Hiding the title-bar buttons is deferred to SourceInitialized because the native
            // window handle is created then and does not exist yet in the constructor.
            SourceInitialized += (x, y) =>
            {
                WindowExtensionsOpen.HideMinimizeAndMaximizeButtons(this);
            };
        }
        /// <summary>
        /// Does nothing when no document was assigned. The copying itself is done by OfficeDoc.
        /// </summary>
        private void btnCopyPrivateLink_Click(object sender, RoutedEventArgs e)
        {
            if (this.OfficeDoc != null)
            {
                OfficeDoc.GetDocumentIntenalLink();
            }
        }
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The current document comes from the application object, not from OfficeDoc. A
                // null mOfficeApplication throws here and is logged by the catch.
                if (this.mOfficeApplication.CurrentDocument != null
                    && this.mOfficeApplication.CurrentDocument.mobjProperties != null
                    && this.mOfficeApplication.CurrentDocument.mobjProperties.MLink != string.Empty)
                {
                    // Cookies is appended after "?" with its first character dropped:
                    // "_felix_session_id=x" becomes "felix_session_id=x", the name the site's pages
                    // take. An empty Cookies string throws and is logged.
                    Helper.StartProcess(this.mOfficeApplication.CurrentDocument.mobjProperties.MLink + "?" +
                        this.mOfficeApplication.CurrentDocument.mobjProperties.objSite.Cookies.Substring(1, this.mOfficeApplication.CurrentDocument.mobjProperties.objSite.Cookies.Length - 1)
                        , string.Empty);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShareDocumentWindow.cs-  Hyperlink_Click " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }

        }

        /// <summary>
        /// Like the private-link button, this does nothing without a document.
        /// </summary>
        private void btnCopyPublicLink_Click(object sender, RoutedEventArgs e)
        {
            if (this.OfficeDoc != null)
            {
                OfficeDoc.GetDocumentPublicShareLink();
            }
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// When OfficeDoc is null the window shows both group boxes with empty text.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.OfficeDoc != null)
            {
                // Visibility.Hidden keeps the group box's layout space, so the other box doesn't
                // move when one link is missing.
                if (String.IsNullOrEmpty(this.OfficeDoc.mobjProperties.ShortURL))
                {
                    privateLinkGrpBox.Visibility = Visibility.Hidden;
                }
                else
                {
                    txtPrivateLocation.Text = this.OfficeDoc.mobjProperties.ShortURL;
                }
                if (String.IsNullOrEmpty(this.OfficeDoc.mobjProperties.PublicLink))
                {
                    publicLinkGrpBox.Visibility = Visibility.Hidden;
                }
                else
                {
                    txtPublicLocation.Text = this.OfficeDoc.mobjProperties.PublicLink;
                }                               
            }
        }

        private void Window_Unloaded_1(object sender, RoutedEventArgs e)
        {
           
        }

    }
}
