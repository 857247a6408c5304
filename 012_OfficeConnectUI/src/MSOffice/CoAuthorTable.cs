using System;
using System.Data;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// The server's co-author table ("users": id, name, email, role, photo, status, as UC_Expander
    /// reads it) as the ribbons read it: user_id (their picture is "&lt;user_id&gt;.png" in the Temp
    /// folder) and coauthor_name. The lock holder's name and e-mail are taken from it.
    /// </summary>
    public static class CoAuthorTable
    {
        public static DataTable ForRibbon(DataTable pdtUsers)
        {
            if (pdtUsers.Columns.Contains("id") && !pdtUsers.Columns.Contains("user_id"))
            {
                pdtUsers.Columns["id"].ColumnName = "user_id";
            }
            if (pdtUsers.Columns.Contains("name") && !pdtUsers.Columns.Contains("coauthor_name"))
            {
                pdtUsers.Columns["name"].ColumnName = "coauthor_name";
            }
            return pdtUsers;
        }

        /// <summary>Fills the user's name and e-mail from their row of the co-author table, when it has one.</summary>
        public static void FillUser(User pobjUser, DataTable pdtCoAuthors)
        {
            if (pobjUser == null || pdtCoAuthors == null || !pdtCoAuthors.Columns.Contains("user_id"))
            {
                return;
            }
            foreach (DataRow lobjRow in pdtCoAuthors.Rows)
            {
                if (Convert.ToString(lobjRow["user_id"]) == pobjUser.id.ToString())
                {
                    pobjUser.name = pdtCoAuthors.Columns.Contains("coauthor_name") ? Convert.ToString(lobjRow["coauthor_name"]) : pobjUser.name;
                    pobjUser.email = pdtCoAuthors.Columns.Contains("email") ? Convert.ToString(lobjRow["email"]) : pobjUser.email;
                }
            }
        }
    }
}
