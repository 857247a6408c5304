using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// The requests a document sends to the desktop client over the push socket: a prefix naming the
    /// screen, '=', then the fields joined with '&amp;'. Texts that may hold '&amp;' are URI-escaped;
    /// the desktop client unescapes them.
    /// </summary>
    public static class DesktopClientMessage
    {
        public static string ShowAboutSettingsScreen()
        {
            return "ShowAboutSettingsScreen";
        }

        /// <summary>Chat with a user: user id, user name, chat type ("chat", "huddle"...), sub type.</summary>
        public static string ShowChatScreen(string pstrUserID, string pstrUserName, string pstrChatType, string pstrSubType)
        {
            return "ShowChatScreen=" + pstrUserID + "&" + Escape(pstrUserName) + "&" + Escape(pstrChatType) + "&" + Escape(pstrSubType);
        }

        /// <summary>The comments of the document's feed; the desktop client appends its own query.</summary>
        public static string ShowCommentScreen(string pstrFeedURL)
        {
            return "ShowCommentScreen=" + pstrFeedURL;
        }

        public static string ShowDocInfoScreen(string pstrFileID, string pstrFileName)
        {
            return "ShowDocInfoScreen=" + pstrFileID + "&" + Escape(pstrFileName);
        }

        /// <summary>Share the document: id, name, link, share publicly, full sharing.</summary>
        public static string ShowDocShareScreen(string pstrFileID, string pstrFileName, string pstrShareLink, bool pblnIsPublic, bool pblnIsShare)
        {
            return "ShowDocShareScreen=" + pstrFileID + "&" + Escape(pstrFileName) + "&" + Escape(pstrShareLink) + "&" + pblnIsPublic + "&" + pblnIsShare;
        }

        public static string ShowDocPermissionShareScreen(string pstrFileID, string pstrFileName, string pstrShareLink)
        {
            return "ShowDocPermissionShareScreen=" + pstrFileID + "&" + Escape(pstrFileName) + "&" + Escape(pstrShareLink);
        }

        /// <summary>
        /// A breadcrumb path ("A&lt;_~_&gt;1&lt;_/_&gt;B&lt;_~_&gt;2&lt;_/_&gt;") as the folder names "A/B";
        /// a path without breadcrumb markers is returned trimmed, null stays null.
        /// </summary>
        public static string FormatFolderPath(string pstrPath)
        {
            if (pstrPath == null)
            {
                return null;
            }
            if (!pstrPath.Contains("<_~_>"))
            {
                return pstrPath.Trim();
            }
            List<string> lobjNames = new List<string>();
            foreach (string lstrEntry in Regex.Split(pstrPath, "<_/_>"))
            {
                if (lstrEntry.Trim() != string.Empty)
                {
                    lobjNames.Add(Regex.Split(lstrEntry, "<_~_>")[0].Trim());
                }
            }
            return string.Join("/", lobjNames.ToArray());
        }

        private static string Escape(string pstrValue)
        {
            return Uri.EscapeDataString(pstrValue ?? string.Empty);
        }
    }
}
