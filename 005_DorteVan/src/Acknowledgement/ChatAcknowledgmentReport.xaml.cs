/*
 * Window listing which users have and have not read a message, bound to DataTables prepared by
 * AcknowledgmentReport. One constructor parses a JSON response through GetAcknowledgementReport,
 * which also writes the list header texts on this window. It then fills and binds whichever tables
 * hold real users, or shows a no-data panel when neither does. The other constructor takes a ready
 * table of acknowledged users only, and both set DataContext to the window last so bindings read
 * values already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Data;
using System.Windows.Resources;
using SeldaTra;

namespace DorteVan.Acknowledgement
{
    /// <summary>
    /// Interaction logic for ChatAcknowledgmentReport.xaml
    /// </summary>
    public partial class ChatAcknowledgmentReport : Window
    {
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        private readonly AcknowledgmentReport _acknowledgmentReport;
        private string lstrMessagesJson;
        private DataTable table;

        private string profileLable = string.Empty;

        public ChatAcknowledgmentReport(string lstrMessagesJson, string pprofileLable)
        {
            InitializeComponent();
			profileLable = pprofileLable;
			// Both sections start hidden and are shown only for tables that hold real users.
			GridAcknowledgmentReceived = Visibility.Collapsed;
            GridAcknowledgmentNotReceived = Visibility.Collapsed;

            _acknowledgmentReport = new AcknowledgmentReport();
            // InitializeComponent must come before this call, because GetAcknowledgementReport
            // sets txtAcknowlegedListHeader and txtNotAcknowlegedListHeader on this window.
            _acknowledgmentReport.GetAcknowledgementReport(lstrMessagesJson,this);

            // When neither table holds users (a first cell of "0" counts as empty), the list
            // scroller is swapped for the no-data panel.
            if (AcknowledgmentReport.AcknowledgedUsers == null || AcknowledgmentReport.AcknowledgedUsers.Rows.Count < 1 || AcknowledgmentReport.AcknowledgedUsers.Rows[0][0].ToString() == "0")
            {
                if (AcknowledgmentReport.NoAcknowledgeUsers == null || AcknowledgmentReport.NoAcknowledgeUsers.Rows.Count < 1 || AcknowledgmentReport.NoAcknowledgeUsers.Rows[0][0].ToString() == "0")
                {
                    grdNoDataFromServer.Visibility = Visibility.Visible;
                    MyListViewScrollViewer.Visibility = Visibility.Collapsed;
                }
               
            }

            if (AcknowledgmentReport.AcknowledgedUsers != null && AcknowledgmentReport.AcknowledgedUsers.Rows.Count > 0 && AcknowledgmentReport.AcknowledgedUsers.Rows[0][0].ToString() != "0")
            {
                GridAcknowledgmentReceived = Visibility.Visible;
                // Columns are added before values are set, because SetValuesToDataset writes into
                // them.
                AcknowledgmentReport.AddColumnsToDataTable(AcknowledgmentReport.AcknowledgedUsers);
                AcknowledgmentReport.SetValuesToDataset(AcknowledgmentReport.AcknowledgedUsers);
                ListBoxAcknowledgeUsers.DataContext = AcknowledgmentReport.AcknowledgedUsers;
             
            }

            if (AcknowledgmentReport.NoAcknowledgeUsers != null && AcknowledgmentReport.NoAcknowledgeUsers.Rows.Count > 0 && AcknowledgmentReport.NoAcknowledgeUsers.Rows[0][0].ToString() != "0")
            {
                GridAcknowledgmentNotReceived = Visibility.Visible;
                AcknowledgmentReport.AddColumnsToDataTable(AcknowledgmentReport.NoAcknowledgeUsers);
                AcknowledgmentReport.SetValuesToDataset(AcknowledgmentReport.NoAcknowledgeUsers);
                listBoxNoAcknowledgeUsers.DataContext = AcknowledgmentReport.NoAcknowledgeUsers;
            }

			// With a label of "Colleagues", the tooltip reads "Colleagues on your Contact List".
			txtNotAcknowlegedListHeader.ToolTip = string.Format("{0} on your Contact List",profileLable);

            // Counts are copied from the report so bindings can read them from the window.
            AcknowlegedCount = AcknowledgmentReport.AcknowlegedCount;
            NotAcknowlegedCount = AcknowledgmentReport.NotAcknowlegedCount;

			this.DataContext = this;
			SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
		}

        /// <summary>
        /// Builds the window from a table already in hand. Only the acknowledged section is shown,
        /// NotAcknowlegedCount stays 0, and the header is set below because
        /// GetAcknowledgementReport is not called.
        /// </summary>
        public ChatAcknowledgmentReport(DataTable table, string pprofileLable)
        {
            InitializeComponent();
			profileLable = pprofileLable;
			this.table = table;
            _acknowledgmentReport = new AcknowledgmentReport();
  
            GridAcknowledgmentNotReceived = Visibility.Collapsed;
            GridAcknowledgmentReceived = Visibility.Visible;

            AcknowledgmentReport.AddColumnsToDataTable(table);
            AcknowledgmentReport.SetValuesToDataset(table);

            ListBoxAcknowledgeUsers.DataContext = table;

            AcknowlegedCount = table.Rows.Count;
			txtNotAcknowlegedListHeader.ToolTip = string.Format("{0} on your Contact List", profileLable);

			this.DataContext = this;
			SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);



			if (AcknowlegedCount == 1)
            {
                txtAcknowlegedListHeader.Text = "Has read it (";
            }
            else if (AcknowlegedCount > 1)
            {
                txtAcknowlegedListHeader.Text = "Have read it (";
            }
        } 
        public Visibility GridAcknowledgmentNotReceived { get; private set; }

        public Visibility GridAcknowledgmentReceived { get; private set; }

        public AcknowledgmentReport AcknowledgmentReport
        {
            get { return _acknowledgmentReport; }
        }
    
        public int AcknowlegedCount { get; private set; }

        public int NotAcknowlegedCount { get; private set; }

       
        /// <summary>
        /// Handling the tunneling PreviewMouseWheel on the outer ScrollViewer and marking it
        /// handled keeps inner lists from taking the wheel. Subtracting Delta scrolls up for a
        /// positive delta, e.g. 120 moves the offset up by 120.
        /// </summary>
        private void MyListViewScrollViewer_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }


    }

    public class UtcDateTimeToLocalDateTimeConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            string datetime = value.ToString();

            // A 10-character value is taken as seconds and padded to milliseconds, so "1234567890"
            // becomes "1234567890000". Dividing by 1000 then gives 1234567890 again, while a
            // 13-character millisecond value is simply divided. Helper.GetDateTime turns the
            // resulting seconds into a DateTime.
            string strDatetime = datetime.Length == 10 ? datetime + "000" : datetime;

            string dtValue = GetDateFormat(Helper.GetDateTime(System.Convert.ToInt64(strDatetime) / 1000));
            return dtValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public string GetDateFormat(DateTime pdtFileDate, bool shortFormat = false)
        {
            // Formats as the abbreviated month name, two-digit day and 12-hour time with an AM/PM
            // designator, using the current culture's names.
            return pdtFileDate.ToString("MMM dd h:mm tt");
        }
    }
}
