/*
 * A WPF task pane user control, marked visible to COM, that holds a two-tab dashboard and swaps
 * the tab header icons so that the selected tab shows its highlighted image. On load it picks a
 * font family from the operating system name, selects the first tab and refreshes the icons. The
 * selection-changed handler calls the same refresh. It keeps an OfficeDocument assigned from
 * outside and exposes the tab control, the comments control and the expander to callers. Errors
 * during loading or icon swapping are written to the log file rather than rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SeldaTra;
using System.Windows.Threading;
using OfficeConnectUI.UserControls;
using OfficeConnectUI.MSOffice;
using System.Timers;
using System.Runtime.InteropServices;

namespace OfficeConnectUI
{
    [ComVisibleAttribute(true)]
    public partial class TaskPaneWindow : UserControl,TaskPaneInterface
    {
        #region Members

        public event EventHandler InsertTextClicked;
        /// <summary>
        /// Holds whatever the OfficeDoc setter last received, with no check, so it stays null until
        /// a caller assigns one.
        /// </summary>
        OfficeDocument mobjOfficeDoc;

        #endregion
        #region Properties
        /// <summary>
        /// Used to retrieve a TabControl
        /// </summary>
        public TabControl SocialDashboard
        {
            get
            {
                return tbcSocialDashBoard;
            }
        }

        /// <summary>
        /// Used to retrieve an OfficeDocument
        /// </summary>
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
        
        /// <summary>
        /// Used to retrieve a user control for commments
        /// </summary>
        public UC_Comments UserCommentsControl
        {
            get
            {
                return UcCommentsByUser;
            }
        }

        /// <summary>
        /// Used to retrieve the expander user control
        /// </summary>
        public UC_Expander UC_ExpanderControl
        {
            get
            {
                return UC_Expander;
            }
        }
        #endregion
        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        public TaskPaneWindow()
        {
            InitializeComponent();
            
        }

        #endregion
       
        #region Methods

        /// <summary>
        /// Selection changed Event
        /// </summary>
        private void tbcSocialDashBoard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChange();
        }
        /// <summary>
        /// Selection change
        /// </summary>
        public void SelectionChange()
        {
            try
            {
                // Only index 0 highlights the dashboard icon. Any other index, including -1 when
                // no tab is selected, takes the else branch and highlights the comments icon.
                if ((tbcSocialDashBoard.SelectedIndex == 0))
                {
                    // Each pair of calls loads relative pack URIs from the OfficeConnectUI
                    // assembly resources. The as cast gives null instead of throwing if the result
                    // is not an ImageSource.
                    imgDashBoard.Source = Helper.GetBitmapImage(@"/OfficeConnectUI;component/Resources/dashboard_selected.png", UriKind.Relative) as ImageSource;
                    imgComments.Source = Helper.GetBitmapImage(@"/OfficeConnectUI;component/Resources/comments_unselected.png", UriKind.Relative) as ImageSource;
                }
                else
                {
                    imgDashBoard.Source = Helper.GetBitmapImage(@"/OfficeConnectUI;component/Resources/dashboard_unselected.png", UriKind.Relative) as ImageSource;
                    imgComments.Source = Helper.GetBitmapImage(@"/OfficeConnectUI;component/Resources/comments_selected.png", UriKind.Relative) as ImageSource;
                }
            }

            catch (Exception ex)
            {
                // If the second image load fails, the first icon has already changed, so the two
                // icons can be left out of step.
                Helper.WriteToLogFile("TaskPaneWindow.cs  -  SelectionChange " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The font is set before the tab is selected, so the first rendered state already
                // uses the chosen family.
                GetActualResource();
                tbcSocialDashBoard.SelectedIndex = 0;
                // Setting SelectedIndex to a value it already holds raises no SelectionChanged.
                // This explicit call makes the icons refresh even when tab 0 was already selected.
                SelectionChange();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TaskPaneWindow.cs  -  UserControl_Loaded " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void GetActualResource()
        {
            string OperatingSystemInfo = string.Empty;
            OperatingSystemInfo = Helper.GetOperatingSystemName();
            // A blank or whitespace-only name skips the switch and leaves the control's current
            // font untouched.
            if (OperatingSystemInfo.Trim() != string. Empty)
            {
                // The name is trimmed and upper-cased before matching, so " windows 7 " selects
                // Microsoft Tai Le. Any other name, such as "WINDOWS 10", falls to the default
                // font.
                switch (OperatingSystemInfo.ToUpper().Trim())
                {
                    case "WINDOWS 7":
                        this.FontFamily = new System.Windows.Media.FontFamily("Microsoft Tai Le");
                        break;
                    default:
                        this.FontFamily = new System.Windows.Media.FontFamily("Microsoft Sans Serif");
                        break;
                }
                
            }
            
        }

        private void tbcSocialDashBoard_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        #endregion
    }

}
