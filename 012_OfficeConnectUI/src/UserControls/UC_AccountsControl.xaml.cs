/*
 * Shows a column of repository borders and passes clicks on them to the
 * UC_OpenFile_MultiRepository taken from DataContext at load time. Each repository click handler
 * first calls CollapseAll to give every border the dimmed unselected look. It then restyles the
 * clicked border, records it in Selectedborder and asks the dialog to show that repository's
 * accounts. FenroDor is handled apart: its account list box opens and closes on repeated clicks,
 * is filled through OpenFileHelper.GetAccounts when empty, and its selection either opens
 * AddNewSite or fetches the dialog data for the chosen account. Hover handlers brighten and dim
 * any border except the one in Selectedborder, and ChangeAccountVisibility lets outside code hide
 * or show single repository borders.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SeldaTra;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_AccountsControl.xaml
    /// </summary>
    public partial class UC_AccountsControl : UserControl
    {
        /// <summary>
        /// Set only in UserControl_Loaded from DataContext; while it is null every repository click
        /// handler except the FenroDor toggle does nothing.
        /// </summary>
        UC_OpenFile_MultiRepository openFileDialog;

        /// <summary>
        /// Border that currently has the selected look; the hover handlers skip it, so moving the
        /// mouse off it does not dim it. Setfenrodorbrselected and each repository click handler
        /// reassign it, while CollapseAll only restyles borders and leaves this field as it was.
        /// </summary>
        Border Selectedborder;

        /// <summary>
        /// Constructor For UC_AccountControl
        /// </summary>
        public UC_AccountsControl()
        {
            // InitializeComponent must run first, because the named elements used on the next
            // lines are created by it.
            InitializeComponent();
            tblkFenroDor.Text = "FenroDor";
            // FenroDor is the default repository, so its border starts highlighted before any
            // click.
            Setfenrodorbrselected();
        }

        //Get Accounts for the selected Datasource
        private void FenroDorMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The wait cursor is set through the Windows Forms Cursor class and set back to the
            // arrow at the end of the handler, around the selection and account lookup below.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // A second click on an open FenroDor list only collapses it, acting as a toggle.
            if (FenroDorAccount.Visibility == Visibility.Visible)
            {
                FenroDorAccount.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Until UserControl_Loaded has set openFileDialog, the selection step is skipped
                // and only the fill step below can run.
                if (openFileDialog != null)
                {
                    // CollapseAll with FENRODOR dims every border but keeps this list visible;
                    // Setfenrodorbrselected then reapplies the selected look, so these two calls
                    // must stay in this order.
                    CollapseAll(RepositoryType.FENRODOR);
                    Setfenrodorbrselected();
                    openFileDialog.ShowFenroDorAccount();
                    // Selecting index 0 raises SelectionChanged, which fetches the first account's
                    // data. When an item is already selected, assigning the same index would raise
                    // no event, so the handler is called directly with null event arguments;
                    // FenroDorAccount_SelectionChanged checks e for null for this reason.
                    if (FenroDorAccount.SelectedIndex == -1)
                    {
                        FenroDorAccount.SelectedIndex = 0;
                    }
                    else
                    {
                        FenroDorAccount_SelectionChanged(FenroDorAccount, null);
                    }
                }
                // The account list is loaded only while it is empty, so reopening reuses the items
                // already there; the add-account path in FenroDorAccount_SelectionChanged reloads
                // it explicitly.
                if (FenroDorAccount.Items.Count == 0)
                {
                    OpenFileHelper.GetAccounts(RepositoryType.FENRODOR, FenroDorAccount);
                }
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
        }

        // Method to Set Default Data Source Account 
        public void Setfenrodorbrselected()
        {
            // Selected look shared with every repository click handler: opacity 20 against the 0.4
            // of unselected borders, a right margin of -1 instead of 0, a white background and the
            // #FF9ABED3 border brush. It also makes FenroDor the Selectedborder.
            FenroDorBorder.Opacity = (double)20;
            Selectedborder = FenroDorBorder;
            FenroDorBorder.Margin = new Thickness(0, 0, -1, 5);
            // BrushConverter parses the ARGB hex string into a brush on each call; the cast is
            // needed because ConvertFrom returns object.
            FenroDorBorder.Background = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFFFFF"));
            FenroDorBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF9ABED3"));
        }

        // Method to Get Accounts from SkyDrive

        private void SkyDriveMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // Reset all borders, restyle this one as selected, then hand over to the dialog.
            // Unlike FenroDor there is no toggle, so a repeated click simply applies the same
            // state again.
            if (openFileDialog != null)
            {
                CollapseAll(RepositoryType.SKYDRIVE);
                SkyDriveBorder.Opacity = (double)20;
                Selectedborder = SkyDriveBorder;
                SkyDriveBorder.Margin = new Thickness(0, 0, -1, 5);
                SkyDriveBorder.Background = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFFFFF"));
                SkyDriveBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF9ABED3"));
                openFileDialog.ShowSkyDriveAccount(false);
            }
        }


        // Method to Get Accounts from Search
        private void SearchMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        // Method to Collapse Repositories
        private void CollapseAll(SeldaTra.RepositoryType type)
        {
            // The FenroDor list stays open when FenroDor itself is the target, so reselecting it
            // does not hide its accounts.
            if (type != (SeldaTra.RepositoryType.FENRODOR))
            {
                // FenroDorAccount is the only account list held by this control, so it is the only
                // list collapsed here.
                FenroDorAccount.Visibility = Visibility.Collapsed;
            }
            // All nine borders, the target included, get the unselected look: white background,
            // opacity 0.4, zero right margin and the #FFD9D9D9 brush. Callers restyle their own
            // border after this call, so reversing that order would leave every border dimmed.
            FenroDorBorder.Background = System.Windows.Media.Brushes.White;
            FenroDorBorder.Opacity = 0.4;
            FenroDorBorder.Margin = new Thickness(0, 0, 0, 5);
            FenroDorBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFD9D9D9"));

            GoogleDocsBorder.Background = System.Windows.Media.Brushes.White;
            GoogleDocsBorder.Opacity = 0.4;
            GoogleDocsBorder.Margin = new Thickness(0, 0, 0, 5);
            GoogleDocsBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFD9D9D9"));

            SkyDriveBorder.Background = System.Windows.Media.Brushes.White;
            SkyDriveBorder.Opacity = 0.4;
            SkyDriveBorder.Margin = new Thickness(0, 0, 0, 5);
            SkyDriveBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFD9D9D9"));

            Office365Border.Background = System.Windows.Media.Brushes.White;
            Office365Border.Opacity = 0.4;
            Office365Border.Margin = new Thickness(0, 0, 0, 5);
            Office365Border.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFD9D9D9"));

            BoxBorder.Background = System.Windows.Media.Brushes.White;
            BoxBorder.Opacity = 0.4;
            BoxBorder.Margin = new Thickness(0, 0, 0, 5);
            BoxBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFD9D9D9"));

            DropBoxBorder.Background = System.Windows.Media.Brushes.White;
            DropBoxBorder.Opacity = 0.4;
            DropBoxBorder.Margin = new Thickness(0, 0, 0, 5);
            DropBoxBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFD9D9D9"));

            SharePointBorder.Background = System.Windows.Media.Brushes.White;
            SharePointBorder.Opacity = 0.4;
            SharePointBorder.Margin = new Thickness(0, 0, 0, 5);
            SharePointBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFD9D9D9"));

            WindowsServerBorder.Background = System.Windows.Media.Brushes.White;
            WindowsServerBorder.Opacity = 0.4;
            WindowsServerBorder.Margin = new Thickness(0, 0, 0, 5);
            WindowsServerBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFD9D9D9"));

            // SearchBorder is reset as well, so any repository click also dims it.
            SearchBorder.Background = System.Windows.Media.Brushes.White;
            SearchBorder.Opacity = 0.4;
            SearchBorder.Margin = new Thickness(0, 0, 0, 5);
            SearchBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFD9D9D9"));
        }

        // This event will trigger on Account Changed in Account Control 
        private void FenroDorAccount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each account item is a StackPanel whose second child is a TextBlock holding the
            // account name and whose third child is a marker shown for the current account.
            System.Windows.Controls.StackPanel accountPanel = FenroDorAccount.SelectedItem as System.Windows.Controls.StackPanel;
            // Items with fewer than two children are ignored. Account items that reach the fetch
            // path are expected to have three children, since Children[2] is read there.
            if (accountPanel != null && accountPanel.Children.Count > 1)
            {
                TextBlock tblAccountName = accountPanel.Children[1] as TextBlock;
                if (tblAccountName != null)
                {
                    // The add-account entry is recognised by the TextBlock's Name, not by its
                    // text. ShowDialog blocks until AddNewSite closes, then the list is rebuilt so
                    // that a newly added account appears, and index 0 is selected to move off the
                    // add entry.
                    if (tblAccountName.Name == "AddNewAccount")
                    {
                        AddNewSite addnew = new AddNewSite();
                        addnew.AccountOperation = "ADDACCOUNT";
                        addnew.ShowDialog();
                        OpenFileHelper.GetAccounts(RepositoryType.FENRODOR, FenroDorAccount);
                        FenroDorAccount.SelectedIndex = 0;
                    }
                    else
                    {
                        // The dialog is read from DataContext here and not from the openFileDialog
                        // field, so this path does not depend on that field having been set.
                        if (DataContext is UC_OpenFile_MultiRepository && ((UC_OpenFile_MultiRepository)this.DataContext) != null)
                        {
                            // The previous item's marker is hidden only when more than two items
                            // exist and the event carries a removed item. With the null arguments
                            // passed from the FenroDor click handler, no marker is hidden.
                            if (FenroDorAccount.Items.Count > 2)
                            {
                                if (e != null && e.RemovedItems.Count > 0)
                                {
                                    System.Windows.Controls.StackPanel RemovedPanel = e.RemovedItems[0] as System.Windows.Controls.StackPanel;
                                    if (RemovedPanel != null && RemovedPanel.Children.Count == 3)
                                    {
                                        RemovedPanel.Children[2].Visibility = Visibility.Collapsed;
                                    }
                                }

                            }
                            // currentRepository is assigned before FetchOpenDialogData runs, so
                            // the dialog's state already names FENRODOR when the fetch for this
                            // account name starts.
                            accountPanel.Children[2].Visibility = Visibility.Visible;
                            ((UC_OpenFile_MultiRepository)this.DataContext).currentRepository = RepositoryType.FENRODOR;
                            {
                                ((UC_OpenFile_MultiRepository)this.DataContext).FetchOpenDialogData(tblAccountName.Text, "", "");
                            }

                        }
                    }
                }
            }
        }

        //mouse Enter event for Border
        private void FenroDorBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            // Works from sender rather than FenroDorBorder, so any Border wired to it gets the
            // hover effect. Unselected borders rise to the selected opacity of 20 on enter, and
            // the selected border is skipped so it keeps its look.
            Border selectItem = sender as Border;
            if (selectItem != null)
            {
                if (selectItem != Selectedborder)
                {
                    selectItem.Opacity = (double)20;
                }
            }
        }
        //mouse Leave event for Border
        private void FenroDorBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving restores the 0.4 that CollapseAll uses, so a border that was hovered and
            // then left matches the other unselected ones.
            Border selectItem = sender as Border;
            if (selectItem != null)
            {
                if (selectItem != Selectedborder)
                {
                    selectItem.Opacity = (double)0.4;
                }
            }
        }

        // Method to Get Accounts from Box
        private void BoxMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // The Box, Dropbox, Office365, Google Docs, SharePoint and Windows Server handlers
            // repeat the SkyDrive pattern. The style lines may come in any order, but only after
            // CollapseAll, which would otherwise undo them.
            if (openFileDialog != null)
            {
                CollapseAll(RepositoryType.BOX);
                Selectedborder = BoxBorder;
                BoxBorder.Margin = new Thickness(0, 0, -1, 5);
                BoxBorder.Opacity = (double)20;
                BoxBorder.Background = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFFFFF"));
                BoxBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF9ABED3"));
                openFileDialog.ShowBoxAccount(false);
            }
        }

        // Method to Get Accounts from Dropbox
        private void DropBoxMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (openFileDialog != null)
            {
                CollapseAll(RepositoryType.DROPBOX);
                Selectedborder = DropBoxBorder;
                DropBoxBorder.Opacity = (double)20;
                DropBoxBorder.Margin = new Thickness(0, 0, -1, 5);
                DropBoxBorder.Background = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFFFFF"));
                DropBoxBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF9ABED3"));
                openFileDialog.ShowDropBoxAccount(false);
            }
        }

        // Method to Get Accounts from Office365
        private void Office365MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (openFileDialog != null)
            {
                CollapseAll(RepositoryType.OFFICE365);
                Selectedborder = Office365Border;
                Office365Border.Opacity = (double)20;
                Office365Border.Margin = new Thickness(0, 0, -1, 5);
                Office365Border.Background = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFFFFF"));
                Office365Border.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF9ABED3"));
                openFileDialog.ShowOffice365Account(false);
            }
        }

        // Method to Get Accounts from Google Docs
        private void GoogleDocsMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (openFileDialog != null)
            {
                CollapseAll(RepositoryType.GOOGLEDOCS);
                GoogleDocsBorder.Opacity = (double)20;
                Selectedborder = GoogleDocsBorder;
                GoogleDocsBorder.Margin = new Thickness(0, 0, -1, 5);
                GoogleDocsBorder.Background = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFFFFF"));
                GoogleDocsBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF9ABED3"));
                openFileDialog.ShowGoogleDocsAccount(false);
            }
        }

        // Method to Get Accounts from sharepoint
        private void SharePointMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (openFileDialog != null)
            {
                CollapseAll(RepositoryType.SHAREPOINT);
                SharePointBorder.Opacity = (double)20;
                Selectedborder = SharePointBorder;
                SharePointBorder.Margin = new Thickness(0, 0, -1, 5);
                SharePointBorder.Background = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFFFFF"));
                SharePointBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF9ABED3"));
                openFileDialog.ShowSharePointAccount(false);
            }
        }

        // Method to Get Accounts from Windows Server
        private void WindowsServerMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (openFileDialog != null)
            {
                CollapseAll(RepositoryType.WINDOWSSERVER);
                WindowsServerBorder.Opacity = (double)20;
                Selectedborder = WindowsServerBorder;
                WindowsServerBorder.Margin = new Thickness(0, 0, -1, 5);
                WindowsServerBorder.Background = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFFFFF"));
                WindowsServerBorder.BorderBrush = (System.Windows.Media.Brush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF9ABED3"));
                openFileDialog.ShowWindowsServerAccount(false);
            }
        }

        // Method to Get DataContext
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The as cast leaves openFileDialog null when DataContext is not a
            // UC_OpenFile_MultiRepository, and the repository click handlers then do nothing. The
            // field is read only here, so a DataContext assigned after loading reaches only
            // FenroDorAccount_SelectionChanged, which reads DataContext itself.
            openFileDialog = this.DataContext as UC_OpenFile_MultiRepository;
        }

        // Method to Change Visibility of data sources
        public void ChangeAccountVisibility(RepositoryType type, bool isVisible)
        {
            // Maps the repository type to its border. FENRODOR and any type without a branch leave
            // account null, so the call changes nothing for them.
            Border account = null;
            if (type == RepositoryType.BOX)
            {
                account = BoxBorder;
            }
            else if (type == RepositoryType.DROPBOX)
            {
                account = DropBoxBorder;
            }
            else if (type == RepositoryType.GOOGLEDOCS)
            {
                account = GoogleDocsBorder;
            }
            else if (type == RepositoryType.OFFICE365)
            {
                account = Office365Border;
            }
            else if (type == RepositoryType.SKYDRIVE)
            {
                account = SkyDriveBorder;
            }
            else if (type == RepositoryType.SHAREPOINT)
            {
                account = SharePointBorder;
            }
            else if (type == RepositoryType.WINDOWSSERVER)
            {
                account = WindowsServerBorder;
            }
            else if (type == RepositoryType.SEARCH)
            {
                account = SearchBorder;
            }

            if (account != null)
            {
                // Collapsed, rather than Hidden, takes the border out of layout, so the remaining
                // borders close up the gap.
                if (isVisible == false)
                {
                    account.Visibility = Visibility.Collapsed;
                }
                else
                {
                    account.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
