/*
 * Shows a crash report window: the exception constructor builds the report text from environment
 * details, an optional extra body and the formatted exception, shows it in text_Report and logs it
 * through GoogleAnalyticsLogger. The window's grids act as buttons that relaunch the application,
 * shut it down, append the report to a text file, or open an Outlook mail draft addressed to
 * support. Saving and mailing both try GetErrorString first, which adds recent Application event
 * log errors to the report text, and fall back to the plain report text when it returns null.
 * refreshResourceBundleUI reads named grids, so each constructor calls it only after
 * InitializeComponent.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using Microsoft.Win32;
using SeldaTra;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for BugReportForm.xaml
    /// </summary>
    public partial class BugReportForm : Window
    {
        /// <summary>
        /// Shared ResourceBundle instance that supplies the grid colors and the window titles used
        /// by the message and mail subject.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// Leaves text_Report with whatever the XAML defines and logs no exception, so saving or
        /// mailing from this form sends only that text plus event log entries.
        /// </summary>
        public BugReportForm()
        {
            InitializeComponent();
            refreshResourceBundleUI();
            SeldaTra.GoogleAnalyticsLogger.LogScreen( this.GetType( ).Name );

            SetForOCW();
        }

        Exception exception;
        /// <summary>
        /// Report layout is environment text, CRLF, then the extra body and a CRLF only when it is
        /// non-empty, then the exception text; with strExtraBoddy null it is just environment +
        /// "\r\n" + exception.
        /// </summary>
        public BugReportForm(Exception ex,string strExtraBoddy = null )
        {
            InitializeComponent();
            refreshResourceBundleUI();

            string noti = EnvironmentInfo.EnvironmentToString() + "\r\n";
            if ( !string.IsNullOrEmpty( strExtraBoddy ) )
            {
                noti = noti + strExtraBoddy + "\r\n";
            }
            exception = ex;
            noti += EnvironmentInfo.ExceptionToString( exception );
            text_Report.Text = noti;
            SeldaTra.GoogleAnalyticsLogger.LogScreen( this.GetType( ).Name );
            // The complete report text, not just the exception, is passed to the exception logger.
            SeldaTra.GoogleAnalyticsLogger.LogException( text_Report.Text, true );
            SetForOCW();
        }

        private void SetForOCW()
        {
        }

        private void grid_Relaunch_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            try
            {
                // Both Helper calls run with true only when a document config exists and
                // RemenberLoginData is false; with a null document they are skipped and the launch
                // still happens.
                if ( DocUserConfig.document != null && !DocUserConfig.document.RemenberLoginData)
                {
                    Helper.GetAccountPublishingConfigFile( true );
                    Helper.GetFenroDorCustomStatusList( true );
                }
                String strFilePath = Constants.STR_LAUNCH_APPLICATION_PATH;
                // Starts a new process but keeps this window and the current process open; any
                // failure here is only written to the log file.
                SeldaTra.Helper.StartProcess( strFilePath, string.Empty , false,false );
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile( "grid_Relaunch_MouseLeftButtonDown ex ::" + ex.Message, LoggingLevel.Error, null, true );
            }
        }

        private void grid_Close_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            // Ends the whole application, not just this window.
            Application.Current.Shutdown();
        }

        private void grid_Save_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            try
            {
                this.Cursor = Cursors.Wait;
                // If document is null the exception reaches the outer catch, which only logs, and
                // the cursor stays at Wait because it is reset only on the success path.
                string strDownloadLocation = DocUserConfig.document.downloadLocation;
                if ( !System.IO.Directory.Exists( strDownloadLocation ) )
                {
                    System.IO.Directory.CreateDirectory( strDownloadLocation );
                }
                StringBuilder strbuilder = GetErrorString( );
                // Without event log data the report carries the same header as GetErrorString,
                // followed by just the report text.
                if ( strbuilder == null )
                {
                    strbuilder = new StringBuilder( );
                    strbuilder.AppendLine( "Report" );
                    strbuilder.AppendLine( "= = = = = =" );
                    strbuilder.Append( text_Report.Text );
                    strbuilder.AppendLine( );
                    strbuilder.AppendLine( );
                }
                try
                {
                    // The writer opens in append mode, so repeated saves add reports one after
                    // another to the same DorteVan_CrashReport.txt.
                    using ( StreamWriter writer = new StreamWriter( strDownloadLocation + @"\DorteVan_CrashReport.txt", true ) )
                    {
                        writer.Write( strbuilder.ToString( ) );
                    }
                }
                catch ( Exception ex )
                {
                    Helper.WriteToLogFile( "grid_Save_MouseLeftButtonUp Ex_::" + ex.Message, LoggingLevel.Error, null, true );
                    // Retries in the default download location; if this write also throws, the
                    // outer catch logs it and no message is shown.
                    using ( StreamWriter writer = new StreamWriter( Constants.STR_DEFAULT_DOWNLOAD_LOCATION + @"\DorteVan_CrashReport.txt", true ) )
                    {
                        writer.Write( strbuilder.ToString( ) );
                    }
                    // Updated so the confirmation names the folder that was actually written.
                    strDownloadLocation = Constants.STR_DEFAULT_DOWNLOAD_LOCATION;
                }
                ConnectorHelper.ShowMessage( "Report is saved in the " + strDownloadLocation, resBundle.GetString( "CommonResourceBundle", "str_dortevan" ), "OK", "GreenCheckMark", this, "", false, false );
                this.Cursor = Cursors.Arrow;
                return;
            }
            catch ( Exception ex1 )
            {
                Helper.WriteToLogFile( "grid_Save_MouseLeftButtonUp" + ex1.Message, LoggingLevel.Critical, null, false );
            }
        }

        /// <summary>
        /// Builds an Outlook mail item through COM interop and shows it as a draft for the user to
        /// send; any failure, such as Outlook being unavailable, shows the fixed support message
        /// instead.
        /// </summary>
        private void gridReportToFenroDor_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            try
            {
                Microsoft.Office.Interop.Outlook.Application outlookApp = new Microsoft.Office.Interop.Outlook.Application();
                Microsoft.Office.Interop.Outlook.MailItem outlookMessage = (Microsoft.Office.Interop.Outlook.MailItem)outlookApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
                outlookMessage.To = Constants.REPORTMANGOSUPPORT;
                StringBuilder string_builder = GetErrorString();
                if ( string_builder != null )
                {
                    outlookMessage.Body = string_builder.ToString();
                }
                else
                {
                    outlookMessage.Body = text_Report.Text;
                }
                outlookMessage.Subject = resBundle.GetString( "CommonResourceBundle", "str_dortevan" ) + " Crash Report" ; 
                outlookMessage.Display();
            }
            catch
            {
                MessageBox.Show(Constants.STR_REPORT_TO_SUPPORT_MSG, "FenroDor for Windows");
            }
        }

        /// <summary>
        /// Returns the report header and text followed by every Error entry from the Application
        /// log generated within the last eight days, for example from noon eight days ago onward
        /// when called at noon; every entry in the log is read, so time grows with log size, and
        /// any exception is logged and yields null.
        /// </summary>
        public StringBuilder GetErrorString()
        {
            try
            {
                StringBuilder strbuilder = new StringBuilder();
                strbuilder.AppendLine("Report");
                strbuilder.AppendLine("= = = = = =");
                strbuilder.Append(text_Report.Text);
                strbuilder.AppendLine();
                strbuilder.AppendLine();
                EventLog elog = new EventLog("Application");
                DateTime earliest = DateTime.Now.AddDays(-8);
                foreach (EventLogEntry entry in elog.Entries)
                {
                    if (entry.EntryType == EventLogEntryType.Error && entry.TimeGenerated >= earliest)
                    {
                        strbuilder.AppendLine("Event  TimeGenerated: " + entry.TimeGenerated);
                        strbuilder.AppendLine("Event  Site: " + entry.Site);
                        strbuilder.AppendLine("Event MachineName : " + entry.MachineName);
                        strbuilder.AppendLine("Event UserName : " + entry.UserName);
                        strbuilder.AppendLine("Event Source : " + entry.Source);
                        strbuilder.AppendLine("Event Category : " + entry.Category);
                        strbuilder.AppendLine("Event Message : " + entry.Message);
                        strbuilder.AppendLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                    }
                }
                return strbuilder;
            }
            catch ( Exception ex )
            {
                Helper.WriteToLogFile( "GetErrorString" + ex.Message, LoggingLevel.Critical,null,false);
                return null;
            }
        }

        /// <summary>
        /// Gives the four grids the same DefaultMSForegroundColor value, each with its own new
        /// brush.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            this.gridReportToFenroDor.Background = new SolidColorBrush( Helper.returnBrushColor (  resBundle.GetString( "CommonResourceBundle", "DefaultMSForegroundColor" ) ) );

            this.grdLable.Background = new SolidColorBrush( Helper.returnBrushColor(  resBundle.GetString( "CommonResourceBundle", "DefaultMSForegroundColor" )  ) );

            this.grid_Save.Background = new SolidColorBrush( Helper.returnBrushColor( resBundle.GetString( "CommonResourceBundle", "DefaultMSForegroundColor" ) ) );

            this.grid_Relaunch.Background = new SolidColorBrush( Helper.returnBrushColor( resBundle.GetString( "CommonResourceBundle", "DefaultMSForegroundColor" ) ) );
        }
    }
}
