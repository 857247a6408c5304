/*
 * A notification dialog for a document changed by another co-author. Each action button closes the
 * dialog, creates a Co_AuthorPopUp, gives it the stored OfficeDoc and calls one of its mouse-up
 * handlers directly with null sender and arguments. The caller must set OfficeDoc, and for
 * merge-and-preview also OfficeApplication, before a button is clicked. On load the window picks a
 * style dictionary by operating system name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using OfficeConnectUI.MSOffice;
using SeldaTra;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for NotificationWindow.xaml
    /// </summary>
    public partial class NotificationWindow : Window
    {
        #region Declarations
        private delegate void OpenPreviewDialog();
        private OfficeDocument mobjOfficeDoc;
        private OfficeApplication mobjOfficeApplication;
        #endregion Declarations

        #region Public Property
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
        public OfficeApplication OfficeApplication
        {
            get
            {
                return mobjOfficeApplication;
            }
            set
            {
                mobjOfficeApplication = value;
            }
        }
        #endregion Public Property

        /// <summary>
        /// The button caption is set in code after InitializeComponent, so it replaces any content
        /// given in XAML.
        /// </summary>
        public NotificationWindow()
        {
            InitializeComponent();
            btnMergeandPreview.Content = "Review & Merge";
        }

        #region User Events
        /// <summary>
        /// Ignore is Clicked, Close the Notification Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Of the action handlers, only this one catches and logs exceptions from the popup; the
        /// others let them propagate.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
                Co_AuthorPopUp lobjCo_AuthorPopUp = new Co_AuthorPopUp();
                lobjCo_AuthorPopUp.OfficeDoc = mobjOfficeDoc;
                // Calls the popup's handler as a plain method, so it must not depend on its sender
                // or event arguments.
                lobjCo_AuthorPopUp.txtPreview_MouseLeftButtonUp(null, null);
            }
            catch (Exception anyEx)
            {
                Helper.WriteToLogFile("NotificationWindow.cs - btnPreview_Click " + anyEx.Message, LoggingLevel.Error, null, true);
            }
        }

        private void btnMerge_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            Co_AuthorPopUp lobjCo_AuthorPopUp = new Co_AuthorPopUp();
            lobjCo_AuthorPopUp.OfficeDoc = mobjOfficeDoc;

            lobjCo_AuthorPopUp.txtMerge_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// This is the only path that also passes OfficeApplication to the popup.
        /// </summary>
        private void btnMergeandPreview_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            Co_AuthorPopUp lobjCo_AuthorPopUp = new Co_AuthorPopUp();
            lobjCo_AuthorPopUp.OfficeDoc = mobjOfficeDoc;
            lobjCo_AuthorPopUp.OfficeApplication = OfficeApplication;

            lobjCo_AuthorPopUp.txtMergeReview_MouseLeftButtonUp(null, null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetActualResource();
        }

        /// <summary>
        /// Matches the trimmed, upper-cased name, so "windows 7" also gets R_WindowStyle2 and any
        /// other non-empty name gets R_WindowStyle1. An empty or whitespace name leaves the XAML
        /// resources unchanged.
        /// </summary>
        private void GetActualResource() {
            string lstrOperatingSystemName = string.Empty;
            string lstrResourceFileName = string.Empty;
            Uri pobjResourceFile1 = null;
            ResourceDictionary pobjResourceDict = null;

            lstrOperatingSystemName = Helper.GetOperatingSystemName();

            if (lstrOperatingSystemName.Trim() != string.Empty)
            {
                string lstrOperatingsystemNameCaps = lstrOperatingSystemName.ToUpper().Trim();
                switch (lstrOperatingsystemNameCaps)
                {
                    case "WINDOWS 7":
                        {

                            lstrResourceFileName = @"/OfficeConnectUI;component/XAMLResources/R_WindowStyle2.xaml";
                            pobjResourceFile1 = new Uri(lstrResourceFileName, UriKind.Relative);
                            pobjResourceDict = Application.LoadComponent(pobjResourceFile1) as ResourceDictionary;

                            // Clearing first leaves exactly one merged dictionary, the one just
                            // loaded.
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(pobjResourceDict);

                            break;
                        }

                    default:
                        {
                            lstrResourceFileName = @"/OfficeConnectUI;component/XAMLResources/R_WindowStyle1.xaml";  
                            pobjResourceFile1 = new Uri(lstrResourceFileName, UriKind.Relative);
                            pobjResourceDict = Application.LoadComponent(pobjResourceFile1) as ResourceDictionary;

                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(pobjResourceDict);
                            break;
                        }
                }
            }
        }

        private void btnOverwriteLocalcopy_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            Co_AuthorPopUp lobjCo_AuthorPopUp = new Co_AuthorPopUp();
            lobjCo_AuthorPopUp.OfficeDoc = mobjOfficeDoc;

            lobjCo_AuthorPopUp.txtOverwriteLocalVersion_MouseLeftButtonUp(null, null);
        }

        #endregion User Events

    }
}
