/*
 * Hosts the multi-repository open-file user control in a fixed-size window. It skins the window to
 * match the operating system when loading. The caller must set objOfficeApplication and OfficeDoc
 * before the window loads, because Window_Loaded passes them on to the control and its nested
 * library list. While the window is open, it is registered on the application's current document,
 * and that link is cleared again on unload. A small extension strips the minimize and maximize
 * buttons through Win32 window styles.
 */
using System;
using System.Linq;
using OfficeConnectUI.MSOffice;
using OfficeConnectUI.UserControls;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Interop;


namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for OpenFile.xaml
    /// </summary>
    public partial class OpenFile : System.Windows.Window
    {
        private OfficeApplication mOfficeApplication;
        private OfficeDocument mobjOfficeDoc;

        /// <summary>
        /// Starting at MinWidth means the first size change does not pass the width check in
        /// Window_SizeChanged.
        /// </summary>
        public OpenFile()
        {
            InitializeComponent();

            //For resize based on widht to Min width.
            this.Width = this.MinWidth;

            // Code to hide min and max button from Window
            SourceInitialized += (x, y) =>
            {
                // This runs on SourceInitialized because the native window handle does not exist
                // before then, and the style change needs it.
                this.HideMinimizeAndMaximizeButtons();
            };
        }

        /// <summary>
        /// This must be non-null by the time Loaded fires; otherwise the wiring below throws, and
        /// the error is only logged.
        /// </summary>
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

        // To get UC_OpenFile UC
        public UC_OpenFile_MultiRepository UC_OpenFileControl
        {
            get
            {
                return this.UCOpenDialog;
            }
        }

        public void CloseWindow()
        {
            Close();
        }

        private void UC_OpenFile_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The order matters: the skin is applied first, then the control and its nested list get
        /// back-references to this window, the application and the document. Any exception is
        /// written to the log file instead of being rethrown, so the window still shows, possibly
        /// only partly wired.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GetActualResource();
                UCOpenDialog.objOpenFile = this;
                UCOpenDialog.lstMangoSiteDocLib.objOfficeApplication = this.objOfficeApplication;
                UCOpenDialog.OfficeDoc = this.OfficeDoc;
                UCOpenDialog.lstMangoSiteDocLib.objOpenFile = this;
                UCOpenDialog.objOfficeApplication = objOfficeApplication;

                if (objOfficeApplication.CurrentDocument != null)
                {
                    // This lets the current document reach this window while it is open;
                    // Window_Unloaded sets it back to null.
                    objOfficeApplication.CurrentDocument.OpenFileControl = this;
                }
            }
            catch (System.Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OpenFile-Window_Loaded : " + ex.Message.ToString() + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Method used to get actual resoutce as per operating system
        /// </summary>
       
        private void GetActualResource()
        {
            string strOSName = string.Empty;
            string strSourceLocation = string.Empty;
            Uri uri = null;
            System.Windows.ResourceDictionary rResourceDictionary = null;

            // If the name is blank, no dictionary is loaded and the window keeps its default
            // resources. Otherwise only "windows 7", in any letter case and with surrounding
            // spaces trimmed, picks R_WindowStyle2; every other name gets R_WindowStyle1. Clearing
            // MergedDictionaries first replaces any skin merged earlier rather than stacking them.
            strOSName = SeldaTra.Helper.GetOperatingSystemName();
            if (strOSName.Trim() != string.Empty)
            {
                switch (strOSName.ToUpper().Trim())
                {
                    case "WINDOWS 7":
                        strSourceLocation = @"/OfficeConnectUI;component/XAMLResources/R_WindowStyle2.xaml";
                        uri = new Uri(strSourceLocation, System.UriKind.Relative);
                        rResourceDictionary = Application.LoadComponent(uri) as System.Windows.ResourceDictionary;
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(rResourceDictionary);
                        break;
                    default:
                        strSourceLocation = @"/OfficeConnectUI;component/XAMLResources/R_WindowStyle1.xaml";
                        uri = new Uri(strSourceLocation, System.UriKind.Relative);
                        rResourceDictionary = Application.LoadComponent(uri) as System.Windows.ResourceDictionary;
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(rResourceDictionary);
                        break;
                }
            }
        }

        /// <summary>
        /// SizeChanged Event For Windows
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only widths above MinWidth rebuild the breadcrumb, using the "WINDOWRESIZED" mode
            // with empty path arguments.
            if (this.Width > this.MinWidth) //resize based on widht to Min width
            {
                this.UCOpenDialog.CreateBreadCrumb("", "", "WINDOWRESIZED");
            }
        }


        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (objOfficeApplication.CurrentDocument != null)
                {
                    objOfficeApplication.CurrentDocument.OpenFileControl = null;
                }
            }
            catch (System.Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OpenFile-Window_Unloaded : " + ex.Message.ToString() + " " + ex.StackTrace);
            }
        }
    }//class OpenFile

    /// <summary>
    /// This holds the Win32 imports and the extension method used by the OpenFile constructor.
    /// </summary>
    internal static class WindowExtensionsOpen
    {

        /// <summary>
        /// DllImport Method - Used to Hide Minimize and Maximize buttons in Window
        /// </summary>
        /// <param name="hwnd">hwnd</param>
        /// <param name="index">index</param>
        /// <param name="value">value</param>
        /// <returns>Int</returns>
        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);
        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// The handle is only valid after SourceInitialized; before that, WindowInteropHelper
        /// returns a zero handle.
        /// </summary>
        internal static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            var currentStyle = GetWindowLong(hwnd, -16); //GWL_STYLE = -16

            // Both button bits are masked out while the other style bits are kept; for example, a
            // style of 0x00CF0000 becomes 0x00CC0000.
            SetWindowLong(hwnd, -16, (int)(currentStyle & ~0x20000 & ~0x10000)); //0x20000 - WS_MINIMIZEBOX, 0x10000 - WS_MAXIMIZEBOX
        }
    }

}////namespace
