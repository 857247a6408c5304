/*
 * Turns an acknowledgement JSON response into two DataTables: users who have read a message and
 * users who have not. It counts each group and prepares every row for display.
 * GetAcknowledgementReport must run first, because it fills the tables and the three counts that
 * GetAckedStatusText reads, and it writes the list headers on the report window passed in.
 * AddColumnsToDataTable must then run before SetValuesToDataset on the same table, since
 * SetValuesToDataset writes into the columns it adds and SetField on a missing column throws.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DorteVan.Data;
using DorteVan.Properties;
using SeldaTra;

namespace DorteVan.Acknowledgement
{
    public class AcknowledgmentReport
    {
        /// <summary>
        /// Rows of the "acknowledge_users" table from the response; null when the response has no
        /// such table.
        /// </summary>
        public DataTable AcknowledgedUsers { get; private set; }

        /// <summary>
        /// Set only by GetAcknowledgementReport, to the row count of AcknowledgedUsers when that
        /// table holds real users.
        /// </summary>
        public int AcknowlegedCount { get; private set; }

        public DataTable NoAcknowledgeUsers { get; private set; }

        public int NotAcknowlegedCount { get; private set; }

        /// <summary>
        /// Sum of both counts; GetAckedStatusText uses it to tell a one-to-one report from a team
        /// one.
        /// </summary>
        public int TotalAcknowlegedCount { get; private set; }

        /// <summary>
        /// Adds five display columns. The two visibility columns default to the strings "Collapsed"
        /// and "Visible", so a row starts by showing the placeholder instead of the photo. Adding a
        /// column name the table already has throws, so call this once per table.
        /// </summary>
        public void AddColumnsToDataTable(DataTable dataTable)
        {
           

            dataTable.Columns.Add(CreateNewDataColumn("gridProfileImageVisibility", typeof(string), Visibility.Collapsed.ToString()));
            dataTable.Columns.Add(CreateNewDataColumn("gridProfilePlaceHolderVisibility", typeof(string), Visibility.Visible.ToString()));
            dataTable.Columns.Add(CreateNewDataColumn("gridProfilePlaceHolderColor", typeof(string)));
            dataTable.Columns.Add(CreateNewDataColumn("profileNameForPlaceholder", typeof(string)));
            dataTable.Columns.Add(CreateNewDataColumn("chatPresenceImage", typeof(string)));
        }

        public string GetAckedStatusText(ConversationData conversation, object chatMessageControl)
        {
            string text = string.Empty;

            // With more than one recipient, or in any group chat, the text is the all-acked
            // resource when every recipient acknowledged. Otherwise it is the team resource filled
            // with both counts, e.g. 2 and 5 when two of five have read it.
            if (TotalAcknowlegedCount > 1 || conversation.type == "groupchat")
            {
                text = AcknowlegedCount.Equals(TotalAcknowlegedCount) ? Properties.Resources.AckStatusReportForAllAcked : string.Format(Properties.Resources.AckStatusReportForTeam, AcknowlegedCount, TotalAcknowlegedCount);
            }
            else if (AcknowlegedCount == 1 && conversation.type == "chat")
            {
                // In a one-to-one chat with one acknowledgement, the control type picks the
                // wording. A received message gets the self text, and a sent one names the other
                // user by the first space-separated word of userName. Any other case returns the
                // empty string.
                if (chatMessageControl is UC_ChatReceiveMessageControl)
                {
                    text = string.Format(Properties.Resources.AckStatusReportForSelf);
                }
                else if (chatMessageControl is UC_ChatSendMessageControl)
                {
                    text = string.Format(Properties.Resources.AckStatusReport, conversation.userName.Split(' ').FirstOrDefault());
                }
            }

            return text;
        }

        public void GetAcknowledgementReport(string lstrMessagesJson, ChatAcknowledgmentReport chatAcknowledgmentReport)
        {
            // A null result from the parser leaves every property unchanged.
            DataSet ds = FenroDorJsonConnector.GetDataSetFromJSON(lstrMessagesJson, "ms_response");
            if (ds != null)
            {
                AcknowledgedUsers = ds.Tables["acknowledge_users"];
                NoAcknowledgeUsers = ds.Tables["not_acknowledge_users"];

                // A table whose first cell is "0" stands for no users, so the count and header are
                // set only for real rows. The header text ends in "(" so the count can be shown
                // after it.
                if (AcknowledgedUsers != null && AcknowledgedUsers.Rows.Count > 0 && AcknowledgedUsers.Rows[0][0].ToString() != "0")
                {
                    AcknowlegedCount = AcknowledgedUsers.Rows.Count;
                    if (AcknowlegedCount == 1)
                    {
                        chatAcknowledgmentReport.txtAcknowlegedListHeader.Text = "Has read it (";
                    }
                    else if (AcknowlegedCount > 1)
                    {
                        chatAcknowledgmentReport.txtAcknowlegedListHeader.Text = "Have read it (";
                    }
                }
                if (NoAcknowledgeUsers != null && NoAcknowledgeUsers.Rows.Count > 0 && NoAcknowledgeUsers.Rows[0][0].ToString() != "0")
                {
                    NotAcknowlegedCount = NoAcknowledgeUsers.Rows.Count;
                    if (NotAcknowlegedCount == 1)
                    {
                        chatAcknowledgmentReport.txtNotAcknowlegedListHeader.Text = "Has not yet read it (";
                    }
                    else if (NotAcknowlegedCount > 1)
                    {
                        chatAcknowledgmentReport.txtNotAcknowlegedListHeader.Text = "Have not yet read it (";
                    }
                }
                TotalAcknowlegedCount = AcknowlegedCount + NotAcknowlegedCount;
            }
        }

        public void SetValuesToDataset(DataTable dataTable)
        {
            foreach (DataRow row in dataTable.Rows)
            {
                // The id column must hold an integer string. The value returned by
                // Helper.getSumOfDigits is appended to the resource key, so a result of 5 looks up
                // "profilePlaceHolderGridColor5".
                long val = Helper.getSumOfDigits(Convert.ToInt32(row.Field<string>("id")));
                row.SetField("profileNameForPlaceholder", Helper.GetUserNameForPlaceHolder(row.Field<string>("name"), "chat"));
                var brush = (SolidColorBrush)Application.Current.FindResource("profilePlaceHolderGridColor" + val);
                if (brush != null)
                {
                    row.SetField("gridProfilePlaceHolderColor", brush.ToString());
                }

                row.SetField("chatPresenceImage", GetPresenceImageUri(row.Field<string>("presence_option_id")));

                row.SetField("photo", row.Field<string>("photo"));
                // A photo path containing "default" shows the placeholder initials; any other path
                // shows the image.
                if (row.Field<string>("photo").Contains("default"))
                {
                    row.SetField("gridProfileImageVisibility", Visibility.Collapsed);
                    row.SetField("gridProfilePlaceHolderVisibility", Visibility.Visible);
                }
                else
                {
                    row.SetField("gridProfileImageVisibility", Visibility.Visible);
                    row.SetField("gridProfilePlaceHolderVisibility", Visibility.Collapsed);
                }
            }
        }


        private static DataColumn CreateNewDataColumn(string columnName, System.Type columnType, object defaltValue = null)
        {
            var newDataColumn = new DataColumn(columnName, columnType) { DefaultValue = defaltValue };
            return newDataColumn;
        }


        /// <summary>
        /// Maps a presence id to the pack URI of a status icon. "2", "5", null and any unlisted id
        /// all fall to the offline icon.
        /// </summary>
        private string GetPresenceImageUri(string presenceId)
        {
            string presenceImage;
            switch (presenceId)
            {

                case "5":
                case "2":
                    presenceImage = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                    break;
                case "3":
                    presenceImage = "pack://application:,,,/Resources/UserControl/chat_online.png";
                    break;
                case "4":
                    presenceImage = "pack://application:,,,/Resources/UserControl/chat_busy.png";
                    break;
                case "6":
                    presenceImage = "pack://application:,,,/Resources/UserControl/chat_idle.png";
                    break;
                case "7":
                    presenceImage = "pack://application:,,,/Resources/UserControl/chat_mobile.png";
                    break;
                default:
                    presenceImage = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                    break;
            }



            return presenceImage;
        }
    }
}
