// Stand-in for Microsoft Outlook's object model (namespace Microsoft.Office.Interop.Outlook). Outlook is a
// host program that can't be had here: this stand-in behaves as a machine without Outlook, so starting it
// (new Application()) fails as COM does when Outlook is not installed, and the callers take their own
// "Outlook not available" paths. Only the members the desktop client (005) calls.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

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

    public class Application
    {
        public Application()
        {
            // REGDB_E_CLASSNOTREG, what creating the Outlook COM class gives where Outlook is not installed.
            throw new COMException("Microsoft Outlook is not installed on this machine.", unchecked((int)0x80040154));
        }

        public object CreateItem(OlItemType ItemType)
        {
            return new MailItem();
        }

        public NameSpace GetNamespace(string Type)
        {
            return new NameSpace();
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

        public void SaveAsFile(string Path)
        {
            System.IO.File.Copy(PathName, Path, true);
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
            attachment.DisplayName = DisplayName as string ?? System.IO.Path.GetFileName(attachment.PathName);
            list.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
