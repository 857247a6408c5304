using System;
using System.Data;
using System.Linq;
using SeldaTra;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// What a colleague's card and the share screens need from the server: whether the user follows a
    /// colleague, and the file permission roles the share screens offer.
    /// </summary>
    public static class ContactCardHelper
    {
        /// <summary>
        /// True when the colleague is in the user's following list (/api/users/following.json).
        /// </summary>
        public static bool GetFollow(string userId, MainFrame mainFrame)
        {
            try
            {
                if (mainFrame == null || mainFrame.CurrentSite == null || string.IsNullOrEmpty(userId))
                {
                    return false;
                }
                string response = new FenroDorJsonConnector(mainFrame.CurrentSite.URL).getOnlineColleaguesList(Constants.COOKIE, mainFrame.domainID);
                return IsFollowing(string.IsNullOrEmpty(response) ? null : FenroDorJsonConnector.GetDataSetFromJSON(response, "Following"), userId);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ContactCardHelper GetFollow " + ex.Message, LoggingLevel.Error, null, true);
                return false;
            }
        }

        public static bool IsFollowing(DataSet following, string userId)
        {
            return following != null && following.Tables.Contains("users") && following.Tables["users"].Columns.Contains("id")
                && following.Tables["users"].AsEnumerable().Any(row => row["id"].ToString() == userId);
        }

        /// <summary>
        /// Reads the file permission roles (/api/files/roles.json) at sign-in into
        /// Constants.ColleaguesPermissionTable, which the share screen's role list shows.
        /// </summary>
        public static void CallFileLeverPermissions(MainFrame mainFrame)
        {
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                connector.ShareRoleResponseEvent += OnShareRoleResponse;
                connector.getShareRolenList(false);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ContactCardHelper CallFileLeverPermissions " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private static void OnShareRoleResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            request.mobjConnector.ShareRoleResponseEvent -= OnShareRoleResponse;
            string response = request.requestData.strResponse;
            if (!string.IsNullOrEmpty(response))
            {
                DataSet roles = request.mobjConnector.GetDataSetFromJSON(response);
                if (roles != null && roles.Tables.Contains("role"))
                {
                    Constants.ColleaguesPermissionTable = roles.Tables["role"].Copy();
                }
            }
            request.nullifySoldaFenDataObject(request);
        }
    }
}
