using SeldaTra;
using OfficeConnectUI.MSOffice;
using OfficeConnectUI.UserControls;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace OfficeConnectUI
{
    /// <summary>
    ///  Purpose :   Implementation of the interaction logic for the SavePublishFile window.
    /// </summary>
    public partial class SavePublishFile : Window
    {
        #region Fields
        public string mstrFolderID;
        public string mstrFileName;
        public SiteOffice mobjSite;
        public bool mblnIsClosed;
        #endregion

        #region Properties
        OfficeDocument mobjOfficeDoc;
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
        OfficeApplication mOfficeApplication;
        public OfficeApplication objOfficeApplication
        {
            get { return this.mOfficeApplication; }
            set { this.mOfficeApplication = value; }
        }

        public UC_SaveAs UC_SavePublishControl
        {
            get
            {
                return this.UCSavePublishDialog;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public SavePublishFile()
        {
            this.InitializeComponent();
            // The window opens at its minimum width so the first SizeChanged does not rebuild the
            // breadcrumb.
            this.Width = this.MinWidth;
            Helper.WriteToLogFile("SavePublishFile.cs SavePublishFile", LoggingLevel.City, null, false);
        }
        #endregion

        #region Form Method
        /// <summary>
        /// Called on the loaded form Event 
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetActualResource();
            this.UCSavePublishDialog.objOfficeApplication = this.objOfficeApplication;
            this.UCSavePublishDialog.lstMangoSiteDocLib.objOfficeApplication = this.objOfficeApplication;
            this.UCSavePublishDialog.OfficeDoc = this.OfficeDoc;
            this.UCSavePublishDialog.objSavePublishFile = this;
            // The current document holds a link back to this window until Window_Unloaded clears
            // it; the handler assumes CurrentDocument is set.
            this.objOfficeApplication.CurrentDocument.SavePublishFileControl = this;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Purpose :   Get the styles according to the operating system.
        /// </summary>
        private void GetActualResource()
        {
            string strOperatingSystemName = string.Empty;
            string URI = string.Empty;
            System.Uri resourceLocater = null;
            ResourceDictionary dictionary = null;

            strOperatingSystemName = Helper.GetOperatingSystemName();

            // An empty system name leaves the merged dictionaries as they are, with no style
            // loaded.
            if (strOperatingSystemName.Trim() != string.Empty)
            {
                switch (strOperatingSystemName.ToUpper().Trim())
                {
                    case "WINDOWS 7":
                        URI = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle2.xaml";
                        resourceLocater = new System.Uri(URI, System.UriKind.Relative);
                        dictionary = Application.LoadComponent(resourceLocater) as ResourceDictionary;

                        // Clear before Add so only one style dictionary is merged at a time.
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(dictionary);

                        break;

                    default:
                        URI = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle1.xaml";
                        resourceLocater = new System.Uri(URI, System.UriKind.Relative);
                        dictionary = Application.LoadComponent(resourceLocater) as ResourceDictionary;

                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(dictionary);
                        break;
                }
            }
        }
        /// <summary>
        /// Called when the windows gets the maximized size of the window otherwise called when window is created.
        /// The screen can be maximized with the help of a maximize click, double click on the top header or the windows combination key (Windows Key + Up arrow key). 
        /// </summary>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Only a width above the minimum rebuilds the breadcrumb, so the path can use the
            // extra room.
            if (this.Width > this.MinWidth)
            {
                this.UCSavePublishDialog.CreateBreadCrumb(string.Empty, string.Empty, "WINDOWRESIZED");
            }
        }
        /// <summary>
        /// This event occures when window is closed or closing
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // As in SaveAs, this checks CurrentDocument for null first.
            if (this.objOfficeApplication.CurrentDocument != null)
            {
                this.objOfficeApplication.CurrentDocument.SavePublishFileControl = null;
            }
        }

        #endregion
    }
    /// <summary>
    /// Added to remove the maximize/minimize icons
    /// </summary>
    internal static class WindowExtensionsSavePublish
    {
        // from winuser.h
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// Clears the maximize and minimize bits in the window style; the window handle must
        /// already exist.
        /// </summary>
        internal static void SaveHideMinimizeAndMaximizeButtons(this Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            var value = GetWindowLong(hwnd, GWL_STYLE);

            SetWindowLong(hwnd, GWL_STYLE, (int)(value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));

        }
    }
}
