/*
 * A tray-icon user control for the sync feature. A left click brings up the main window and
 * switches it to the sync tab. When the pointer hovers, the tooltip is built from static status
 * fields in Constants and MainFrame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SeldaTra;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Interaction logic for fenrodorsynctaskbariconhandler.xaml
    /// </summary>
    public partial class FenroDorSyncTaskBarIconHandler : UserControl
    {
        MainFrame mainframe = null;
        public FenroDorSyncTaskBarIconHandler(MainFrame mainframe)
        {
            this.mainframe = mainframe;
            InitializeComponent();
        }

        private void MyNotifyIcon_TrayLeftMouseDown_1(object sender, RoutedEventArgs e)
        {
            // The window is opened first through its menu handler. Then a click on the sync tab is
            // simulated with null arguments.
            mainframe.mainApplicationWindowObject.mnuOpen_Click_1(sender, e);
            mainframe.headertabUserControl.imgTabSync_MouseLeftButtonDown(null,null);
        }
        private void MyNotifyIcon_TrayMouseMove(object sender, RoutedEventArgs e)
        {
            try
            {
                // When sync is configured and the user is logged in, the status set elsewhere is
                // kept as it is.
                if (MainFrame.isFenroDorSyncConfigured)
                {
                    // A loggedInState of 0 is treated as logged out, so a login prompt replaces
                    // the status.
                    if (Constants.loggedInState == 0)
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Please login to link this computer to {0} Sync.";
                    }
                }
                else
                {
                    if (Constants.loggedInState == 0)
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Please login to link this computer to {0} Sync.";
                    }
                    else
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Configure Sync to start syncing";
                    }
                }


                // A status of exactly "Sync Paused" shows the paused text. A status of exactly
                // "Error in sync - " shows the stored error text. Any other status is shown as it
                // is.
                if (Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Paused")
                { 
                    MyNotifyIconSync.ToolTipText = Constants.FENRODORSYNC_PAUSED_STATUS;
                }
                else
                {
                    MyNotifyIconSync.ToolTipText = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Error in sync - " ? Constants.FENRODORSYNC_CURRENT_SYNCING_ERRORSTATUS : Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MyNotifyIconSync_TrayMouseMove Mainwindow" + ex.Message, LoggingLevel.Error, null);
            }
        }
    }
}
