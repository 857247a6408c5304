// Stand-in for Microsoft Outlook's object model (namespace Microsoft.Office.Interop.Outlook). Outlook is a
// host program that can't be had here. A program that starts Outlook itself (new Application(), the desktop
// client 005) finds a machine without Outlook: it fails as COM does when Outlook is not installed, and the
// callers take their own "Outlook not available" paths. An add-in (015) is handed the application of the
// running Outlook (Application.Running(), the host side): its explorer with the selected items and its
// inspector with the item opened for reading. Mail items are kept in memory; an attachment saves a copy of
// its file, a mail saves itself as plain text (not the real .msg format). Only the members the parts call,
// and the ones the host side needs to fill them.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlDefaultFolders
    {
        olFolderContacts = 10
    }

    public enum OlSaveAsType
    {
        olTXT = 0,
        olMSG = 3
    }

    public class Application
    {
        private readonly Explorer explorer = new Explorer();
        private Inspector inspector;

        public Application()
        {
            // REGDB_E_CLASSNOTREG, what creating the Outlook COM class gives where Outlook is not installed.
            throw new COMException("Microsoft Outlook is not installed on this machine.", unchecked((int)0x80040154));
        }

        private Application(bool running)
        {
        }

        /// <summary>Host side: the application object of the running Outlook, which it hands to its add-ins.</summary>
        public static Application Running()
        {
            return new Application(true);
        }

        public object CreateItem(OlItemType ItemType)
        {
            return new MailItem();
        }

        public NameSpace GetNamespace(string Type)
        {
            return new NameSpace();
        }

        public Explorer ActiveExplorer()
        {
            return explorer;
        }

        /// <summary>The window of the item opened for reading, or null when none is open.</summary>
        public Inspector ActiveInspector()
        {
            return inspector;
        }

        /// <summary>Host side: opens an item in its own window, which becomes the active inspector.</summary>
        public Inspector Open(object item)
        {
            inspector = new Inspector(item);
            return inspector;
        }
    }

    public class NameSpace
    {
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return new MAPIFolder();
        }
    }

    public class MAPIFolder
    {
        private readonly Items items = new Items();

        public Items Items
        {
            get { return items; }
        }
    }

    /// <summary>A folder's items; the indexer is 1-based, as Outlook's is.</summary>
    public class Items : IEnumerable
    {
        private readonly List<object> list = new List<object>();

        public int Count
        {
            get { return list.Count; }
        }

        public object this[object Index]
        {
            get { return list[(int)Index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class Explorer
    {
        private readonly Selection selection = new Selection();

        public Selection Selection
        {
            get { return selection; }
        }
    }

    /// <summary>The items selected in the explorer; the indexer is 1-based, as Outlook's is.</summary>
    public class Selection : IEnumerable
    {
        private readonly List<object> list = new List<object>();

        public int Count
        {
            get { return list.Count; }
        }

        public object this[object Index]
        {
            get { return list[(int)Index - 1]; }
        }

        /// <summary>Host side: the user selects an item.</summary>
        public void Add(object item)
        {
            list.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class Inspector
    {
        public Inspector(object item)
        {
            CurrentItem = item;
        }

        public object CurrentItem { get; private set; }
    }

    public class MailItem
    {
        private readonly Attachments attachments = new Attachments();

        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public Attachments Attachments
        {
            get { return attachments; }
        }

        public void Display(object Modal = null)
        {
        }

        /// <summary>Writes the mail (subject, attachment names, body) to a plain text file, whatever the type.</summary>
        public void SaveAs(string Path, object Type = null)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Subject: " + Subject);
            foreach (Attachment attachment in attachments)
            {
                text.AppendLine("Attachment: " + attachment.FileName);
            }
            text.AppendLine();
            text.Append(Body);
            File.WriteAllText(Path, text.ToString());
        }
    }

    public class ContactItem
    {
        private readonly Attachments attachments = new Attachments();

        public string EntryID { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email1Address { get; set; }
        public bool HasPicture { get; set; }

        public Attachments Attachments
        {
            get { return attachments; }
        }
    }

    public class Attachment
    {
        public string DisplayName { get; set; }
        public string PathName { get; set; }
        public string FileName { get; set; }

        /// <summary>Position in the item's attachments, from 1.</summary>
        public int Index { get; set; }

        public int Size
        {
            get { return (int)new FileInfo(PathName).Length; }
        }

        public void SaveAsFile(string Path)
        {
            File.Copy(PathName, Path, true);
        }
    }

    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> list = new List<Attachment>();

        public int Count
        {
            get { return list.Count; }
        }

        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            Attachment attachment = new Attachment();
            attachment.PathName = Source as string;
            attachment.FileName = System.IO.Path.GetFileName(attachment.PathName);
            attachment.DisplayName = DisplayName as string ?? attachment.FileName;
            attachment.Index = list.Count + 1;
            list.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
