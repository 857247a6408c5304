// Stand-in for Microsoft Outlook's interop (namespace Microsoft.Office.Interop.Outlook), the members the
// desktop client (005) calls: Outlook's contact folder for the colleague list and a new mail for "e-mail
// the logs" and the bug report. Outlook itself is not here: its contact folders hold no contacts, and a
// new mail is handed to the system's mail program as a mailto: link when it is displayed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0,
        olContactItem = 2
    }

    public enum OlDefaultFolders
    {
        olFolderContacts = 10,
        olFolderSuggestedContacts = 30
    }

    public partial class Application
    {
        private readonly NameSpace mapi = new NameSpace();

        public NameSpace GetNamespace(string type)
        {
            return mapi;
        }

        public object CreateItem(OlItemType itemType)
        {
            if (itemType == OlItemType.olContactItem)
            {
                return new ContactItem();
            }
            return new MailItem();
        }
    }

    public partial class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> folders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            MAPIFolder result;
            if (!folders.TryGetValue(folder, out result))
            {
                result = new MAPIFolder();
                folders[folder] = result;
            }
            return result;
        }
    }

    public partial class MAPIFolder
    {
        private readonly Items items = new Items();

        public Items Items
        {
            get { return items; }
        }
    }

    /// <summary>The items of a folder; indexed from 1, as Outlook's are.</summary>
    public partial class Items : IEnumerable
    {
        private readonly List<object> list = new List<object>();

        public int Count
        {
            get { return list.Count; }
        }

        public object this[object index]
        {
            get { return list[Convert.ToInt32(index) - 1]; }
        }

        public object Add(object item)
        {
            list.Add(item);
            return item;
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public partial class ContactItem
    {
        private readonly Attachments attachments = new Attachments();

        public string EntryID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string Email1Address { get; set; }

        public Attachments Attachments
        {
            get { return attachments; }
        }

        public bool HasPicture
        {
            get { return attachments.Cast<Attachment>().Any(a => a.DisplayName == "ContactPicture.jpg"); }
        }
    }

    public partial class Attachments : IEnumerable
    {
        private readonly List<Attachment> list = new List<Attachment>();

        public int Count
        {
            get { return list.Count; }
        }

        public Attachment Add(object source, object type = null, object position = null, object displayName = null)
        {
            string path = Convert.ToString(source);
            Attachment attachment = new Attachment(path, displayName as string ?? Path.GetFileName(path));
            list.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public partial class Attachment
    {
        private readonly string source;

        public Attachment(string source, string displayName)
        {
            this.source = source;
            DisplayName = displayName;
        }

        public string DisplayName { get; set; }

        public void SaveAsFile(string path)
        {
            File.Copy(source, path, true);
        }
    }

    public partial class MailItem
    {
        private readonly Attachments attachments = new Attachments();

        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public Attachments Attachments
        {
            get { return attachments; }
        }

        /// <summary>
        /// Opens the mail in the system's mail program. A mailto: link carries no attachments.
        /// </summary>
        public void Display(object modal = null)
        {
            string link = "mailto:" + Uri.EscapeDataString(To ?? string.Empty)
                + "?subject=" + Uri.EscapeDataString(Subject ?? string.Empty)
                + "&body=" + Uri.EscapeDataString(Body ?? string.Empty);
            Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
        }
    }
}
