using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SeldaTra
{
    /// <summary>Tabs of the client's main frame that a pending request belongs to.</summary>
    public enum RequestType
    {
        Request_Notification = 0,
        Request_Message = 1,
        Request_ChatColleagues = 2
    }

    /// <summary>Kind of an imported contact (the colleagues list's chatType column).</summary>
    public enum AccountType
    {
        FenroDorAccount = 0,
        GoogleAccount = 18,
        OutlookAccount = 2
    }

    /// <summary>What a search in the client looks for (named by an alias; no member is used).</summary>
    public enum SearchType
    {
    }

    /// <summary>Kinds of comment messages shown in the Office add-ins (named by an alias; no member is used).</summary>
    public enum CommentMessages
    {
    }

    /// <summary>
    /// One link of a message body: the whole anchor element as it stands in the text (Value) and
    /// the address it points to (Href).
    /// </summary>
    public struct LinkItem
    {
        public string Href;
        public string Value;
    }

    /// <summary>
    /// Finds the HTML anchors (&lt;a ... href="..."&gt;...&lt;/a&gt;) in a message body.
    /// </summary>
    public static class LinkFinder
    {
        private static readonly Regex AnchorRegex = new Regex(@"<a\s[^>]*>.*?</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex HrefRegex = new Regex(@"href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static List<LinkItem> Find(string pstrText)
        {
            List<LinkItem> list = new List<LinkItem>();
            if (string.IsNullOrEmpty(pstrText))
            {
                return list;
            }
            foreach (Match anchor in AnchorRegex.Matches(pstrText))
            {
                LinkItem item = new LinkItem();
                item.Value = anchor.Value;
                Match href = HrefRegex.Match(anchor.Value);
                if (href.Success)
                {
                    item.Href = href.Groups[1].Success ? href.Groups[1].Value : href.Groups[2].Success ? href.Groups[2].Value : href.Groups[3].Value;
                }
                else
                {
                    item.Href = string.Empty;
                }
                list.Add(item);
            }
            return list;
        }
    }

    /// <summary>
    /// A file being sent into a chat conversation, handed to the upload worker.
    /// </summary>
    public class FileUploadInfo
    {
        public FileUploadInfo(string pstrFilePath, string pstrConversationID, string pstrUserID, string pstrUserName)
        {
            FilePath = pstrFilePath;
            ConversationID = pstrConversationID;
            UserID = pstrUserID;
            UserName = pstrUserName;
            IsAckRequired = string.Empty;
            IsAckType = string.Empty;
        }

        public FileUploadInfo(string pstrFilePath, string pstrConversationID, string pstrUserID, string pstrUserName,
            object pobjSendMessageControl, string pstrIsAckRequired, string pstrIsAckType)
            : this(pstrFilePath, pstrConversationID, pstrUserID, pstrUserName)
        {
            SendMessageControl = pobjSendMessageControl;
            IsAckRequired = pstrIsAckRequired;
            IsAckType = pstrIsAckType;
        }

        public string FilePath { get; set; }
        public string ConversationID { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public object SendMessageControl { get; set; }
        public string IsAckRequired { get; set; }
        public string IsAckType { get; set; }
    }

    /// <summary>
    /// Short URLs and the full server URLs they stand for, kept in the look-up file.
    /// </summary>
    public static class URLLookUpDictionary
    {
        /// <summary>
        /// The full URL stored for the given short URL; the given URL itself when none is stored.
        /// </summary>
        public static string GetMangoURL(string pstrURL)
        {
            if (string.IsNullOrEmpty(pstrURL))
            {
                return pstrURL;
            }
            LookUpDictConfig config = new Serializer().ReadLookUpDictConfig(Helper.GetLookUpDictConfigFile());
            LookUpEntry entry = config.Entries.Find(e => string.Equals(e.Key, pstrURL, StringComparison.OrdinalIgnoreCase));
            return entry != null && !string.IsNullOrEmpty(entry.Value) ? entry.Value : pstrURL;
        }
    }
}
