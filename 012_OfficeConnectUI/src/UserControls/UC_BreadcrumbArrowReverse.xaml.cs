/*
 * Rebuilds a folder history list box for the reverse breadcrumb arrow and holds references to
 * open, save and side-panel objects through plain get and set properties. ClearListViewData walks
 * BreadCrumb.mArrNavigationHistoryFolderPath, splits each entry into URL, name and ID, and adds
 * one styled ListBoxItem per entry, built by CreateListBoxItem.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using SeldaTra;
using OfficeConnectUI.MSOffice;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_BreadcrumbArrowReverse.xaml
    /// </summary>

    public partial class UC_BreadcrumbArrowReverse : UserControl
    {
        /// <summary>
        /// Running count of history items added by ClearListViewData. Nothing in this class resets
        /// it, so it grows by one per entry on every call; it is used only to decide whether the
        /// list is cleared first.
        /// </summary>
        private int mintChileElementCount;
        private UC_OpenFile_MultiRepository mobjUCOpenFile;
        private UC_SidePanel mobjUCSidePanel;
        private UC_SaveAs mobjUCSavePublish;
        private UC_SaveAs mobjUCSaveAs;
        private OfficeApplication mOfficeApplication;
        private OpenFile mobjOpenFile;
        private SavePublishFile mobjSavePublishFile;
        private SaveAs mobjSaveAs;
        private OpenFileHelper mobjOpenFileHelper;
        /// <summary>
        /// The owner uses these properties to pass in collaborators; each one only stores or
        /// returns its backing field.
        /// </summary>
        public UC_OpenFile_MultiRepository objUCOpenFileControl
        {
            get { return mobjUCOpenFile; }
            set { mobjUCOpenFile = value; }
        }
        public UC_SidePanel objSidePanel
        {
            get { return mobjUCSidePanel; }
            set { mobjUCSidePanel = value; }
        }
        public UC_SaveAs objUCSavePublish
        {
            get { return mobjUCSavePublish; }
            set { mobjUCSavePublish = value; }
        }
        public UC_SaveAs objUCSaveAs
        {
            get { return mobjUCSaveAs; }
            set { mobjUCSaveAs = value; }
        }
        public OfficeApplication objOfficeApplication
        {
            get { return mOfficeApplication; }
            set { mOfficeApplication = value; }
        }
        public OpenFile objOpenFile
        {
            get { return mobjOpenFile; }
            set { mobjOpenFile = value; }
        }
        public SavePublishFile objSavePublishFile
        {
            get { return mobjSavePublishFile; }
            set { mobjSavePublishFile = value; }
        }
        public SaveAs objSaveAs
        {
            get { return mobjSaveAs; }
            set { mobjSaveAs = value; }
        }
        public OpenFileHelper objOpenFileHelper
        {
            get { return mobjOpenFileHelper; }
            set { mobjOpenFileHelper = value; }
        }
        public UC_BreadcrumbArrowReverse()
        {
            InitializeComponent();
        }

        private void imgBreadcrumbArrowReverse_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        //Method to Create Item in History Breadcrumb Arrow ListBox
        private System.Windows.Controls.ListBoxItem CreateListBoxItem(string pstrFolderUrl, string pstrFolderName, string pstrFolderID)
        {
            try
            {
                // A null URL gives null instead of an item. A null pstrFolderName makes ToString
                // throw, and the catch then logs the error and returns null.
                if (pstrFolderUrl != null)
                {
                    System.Windows.Controls.ListBoxItem item = null;
                    item = new System.Windows.Controls.ListBoxItem();
                    item.Content = pstrFolderName.ToString();
                    // URL and ID are joined with the same <_~~_> delimiter used in the history
                    // entries, so the DataContext can be split back into both parts.
                    item.DataContext = pstrFolderUrl + "<_~~_>" + pstrFolderID;
                    // FindResource throws when the style key is missing; the catch logs that and
                    // the method returns null.
                    item.Style = (Style)this.FindResource("ListBoxItemStyleAllItems");
                    return item;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_BreadcrumbArrowReverse.CreateListBoxItem() " + ex.Message, LoggingLevel.Exception, null, true);
            }
            return null;
        }

        // Method to Remove Items from BreadCrumb arrow ListBox
        public void ClearListViewData(System.Windows.Controls.ListBox pobjListBox)
        {
            // Items.Clear runs once for each counted item, which empties the list whenever the
            // count is at least one. On the first call the count is 0, so any existing items stay.
            for (int i = 0; i < mintChileElementCount; i++)
            {
                pobjListBox.Items.Clear();
            }
            foreach (String item in BreadCrumb.mArrNavigationHistoryFolderPath)
            {
                mintChileElementCount++;
                // None of the delimiter's characters is special in a regular expression, so
                // Regex.Split splits on the literal text. For example, url<_~~_>name<_~~_>id gives
                // URL, name and ID. An entry with fewer than three parts throws
                // IndexOutOfRangeException, which is not caught here.
                string[] strFolder = Regex.Split(item, "<_~~_>");
                System.Windows.Controls.ListBoxItem Folder = CreateListBoxItem(strFolder[0], strFolder[1], strFolder[2]);
                // Items are added in history order, so the first history entry becomes the top
                // item.
                pobjListBox.Items.Add(Folder);
            }
        }
    }
}
