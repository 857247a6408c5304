// Stand-in for Microsoft Excel's object model (namespace Microsoft.Office.Interop.Excel). Excel is a
// host program that can't be had here. This plain stand-in keeps workbooks as files (open, save,
// copy, close) with no cell model of its own. Only the members the parts call are here.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Imitates Excel with workbooks as plain files: saving and exporting copy bytes, a merge swaps
    /// the copy source, and no cells exist.
    /// </summary>
    public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }
    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }
    public enum XlSaveAsAccessMode { xlShared = 2 }
    public enum XlFixedFormatType { xlTypeXPS = 1 }

    public partial class Application
    {
        private readonly RecentFiles recentFiles = new RecentFiles();

        public Application()
        {
            Workbooks = new Workbooks(this);
            DisplayAlerts = true;
        }

        public Workbooks Workbooks { get; private set; }
        public RecentFiles RecentFiles { get { return recentFiles; } }
        public bool DisplayAlerts { get; set; }
        public bool Visible { get; set; }
        // This stand-in has no cell edit mode, so it can always take a call.
        public bool Ready { get { return true; } }

        public void Quit()
        {
            foreach (Workbook book in new List<Workbook>(Workbooks.Items))
            {
                book.Close(false, Type.Missing, Type.Missing);
            }
        }
    }

    public partial class Workbooks
    {
        private readonly Application application;
        internal readonly List<Workbook> Items = new List<Workbook>();

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        public int Count { get { return Items.Count; } }

        /// <summary>
        /// A missing file throws FileNotFoundException here, unlike Excel, which raises a
        /// COMException; every argument but Filename is ignored.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            if (!File.Exists(Filename))
            {
                throw new FileNotFoundException("Excel could not open the file.", Filename);
            }
            Workbook book = new Workbook(application, Filename);
            Items.Add(book);
            return book;
        }
    }

    public partial class Workbook
    {
        private readonly Application application;
        private string fullName;
        private string contentSource;

        internal Workbook(Application application, string fileName)
        {
            this.application = application;
            fullName = fileName;
            Saved = true;
        }

        public Application Application { get { return application; } }
        public string Name { get { return Path.GetFileName(fullName); } }
        public string FullName { get { return fullName; } }
        public bool Saved { get; set; }
        public bool CheckCompatibility { get; set; }

        public void Save()
        {
            Write(fullName);
            Saved = true;
        }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            string target = Convert.ToString(Filename);
            Write(target);
            fullName = target;
            Saved = true;
        }

        /// <summary>
        /// Merges another copy of this shared workbook. The stand-in has no cell model: the merged
        /// workbook takes the other copy's content and is left unsaved.
        /// </summary>
        public void MergeWorkbook(object Filename)
        {
            string path = Convert.ToString(Filename);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Excel could not merge the file.", path);
            }
            contentSource = path;
            Saved = false;
        }

        /// <summary>
        /// No XPS is rendered: the workbook's file, or the merged copy, is copied byte for byte to
        /// Filename, and Type and the page range are ignored.
        /// </summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties,
            object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr)
        {
            string target = Convert.ToString(Filename);
            string source = contentSource ?? fullName;
            File.Copy(source, target, true);
        }

        /// <summary>
        /// Filename and RouteWorkbook are ignored here, whereas Excel saves the kept changes under
        /// Filename.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (SaveChanges is bool && (bool)SaveChanges)
            {
                Save();
            }
            application.Workbooks.Items.Remove(this);
        }

        private void Write(string target)
        {
            string source = contentSource ?? fullName;
            if (File.Exists(source))
            {
                if (!string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(source, target, true);
                }
            }
            else if (!File.Exists(target))
            {
                File.WriteAllBytes(target, new byte[0]);
            }
            contentSource = null;
        }
    }

    public partial class Worksheet
    {
        public Worksheet()
        {
            Cells = new Range(0, 0);
        }

        public Range Cells { get; private set; }
    }

    public partial class Range
    {
        public Range(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; private set; }
        public int Column { get; private set; }

        /// <summary>The stand-in holds no cells, so nothing is ever found.</summary>
        public Range Find(object What, object After, object LookIn, object LookAt, XlSearchOrder SearchOrder,
            XlSearchDirection SearchDirection, bool MatchCase, object MatchByte, object SearchFormat)
        {
            return null;
        }
    }

    public partial class RecentFiles
    {
        private readonly List<string> items = new List<string>();

        public int Count { get { return items.Count; } }

        public void Add(string Name)
        {
            items.Remove(Name);
            items.Insert(0, Name);
        }
    }
}
