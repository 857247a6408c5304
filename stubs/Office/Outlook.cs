// Stand-in for Microsoft Outlook's object model (namespace Microsoft.Office.Interop.Outlook). Outlook is a
// host program that can't be had here. This plain stand-in keeps mail items in memory: a mail has a
// subject, a body and attachments read from files; an attachment saves its bytes to a file; a mail saves
// itself to a plain text file (not the real .msg format). The application hands out the explorer (with the
// selected items) and the inspector (with the open item) that the add-in's ribbon reads. Only the members
// the add-in calls are here, and the ones the host side needs to fill them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlSaveAsType
    {
        olTXT = 0,
        olMSG = 3
    }

    public class Application
    {
        private readonly Explorer explorer = new Explorer();
        private Inspector inspector;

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

    public class Explorer
    {
        private readonly Selection selection = new Selection();

        public Selection Selection { get { return selection; } }
    }

    /// <summary>The items selected in the explorer; indexed from 1, as in Outlook.</summary>
    public class Selection : IEnumerable
    {
        private readonly List<object> items = new List<object>();

        public int Count { get { return items.Count; } }

        public object this[int index] { get { return items[index - 1]; } }

        /// <summary>Host side: the user selects an item.</summary>
        public void Add(object item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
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

        public string Subject { get; set; }
        public string Body { get; set; }
        public Attachments Attachments { get { return attachments; } }

        /// <summary>Writes the mail (subject, body, attachment names) to a plain text file, whatever the type.</summary>
        public void SaveAs(string Path, object Type)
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

    /// <summary>The attachments of a mail; indexed from 1, as in Outlook.</summary>
    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> items = new List<Attachment>();

        public int Count { get { return items.Count; } }

        public Attachment this[int index] { get { return items[index - 1]; } }

        /// <summary>Attaches a copy of the file's content under the file's name.</summary>
        public Attachment Add(string Source)
        {
            Attachment attachment = new Attachment(Path.GetFileName(Source), File.ReadAllBytes(Source), items.Count + 1);
            items.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class Attachment
    {
        private readonly byte[] content;

        internal Attachment(string fileName, byte[] content, int index)
        {
            FileName = fileName;
            this.content = content;
            Index = index;
        }

        public string FileName { get; private set; }
        public int Index { get; private set; }
        public int Size { get { return content.Length; } }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, content);
        }
    }
}
