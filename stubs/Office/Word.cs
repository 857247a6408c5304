// Stand-in for Microsoft Word's object model (namespace Microsoft.Office.Interop.Word). Word is a
// host program that can't be had here. This plain stand-in keeps documents as files: opening,
// saving, copying and closing them and raising the application and document events an add-in
// listens to, with no text model of its own. Only the members the parts call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Imitates Word with documents as plain files: saving copies bytes, merging swaps the copy
    /// source, and the document, window, save, close and quit events are raised in place of the
    /// host's.
    /// </summary>
    public delegate void DocumentEventHandler(Document Doc);
    public delegate void DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
    public delegate void DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);
    public delegate void WindowEventHandler(Document Doc, Window Wn);
    public delegate void QuitEventHandler();
    public delegate void CloseEventHandler();

    public enum WdWordDialog { wdDialogFileSaveAs = 84 }
    public enum WdCompareDestination { wdCompareDestinationOriginal = 0, wdCompareDestinationNew = 2 }
    public enum WdGranularity { wdGranularityWordLevel = 1 }
    public enum WdMergeFormatFrom { wdMergeFormatFromRevised = 1 }
    public enum WdSaveFormat { wdFormatXPS = 18 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0 }

    public partial interface _Application
    {
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    /// <summary>The application event whose name clashes with the Quit method.</summary>
    public partial interface ApplicationEvents
    {
        event QuitEventHandler Quit;
    }

    /// <summary>Holds the Application property, which the class of that name can't declare itself.</summary>
    public abstract partial class ApplicationBase
    {
        public Application Application { get { return (Application)this; } }
    }

    public partial class Application : ApplicationBase, _Application, ApplicationEvents
    {
        private readonly Documents documents;
        private readonly Dialogs dialogs;
        private readonly RecentFiles recentFiles = new RecentFiles();
        private Document activeDocument;
        private QuitEventHandler quit;

        public Application()
        {
            documents = new Documents(this);
            dialogs = new Dialogs(this);
            // A fixed value here, whereas Word reports the version that is installed.
            Version = "16.0";
            WordBasic = new WordBasicObject();
        }

        public event DocumentEventHandler NewDocument;
        public event DocumentEventHandler DocumentOpen;
        public event DocumentBeforeCloseEventHandler DocumentBeforeClose;
        public event DocumentBeforeSaveEventHandler DocumentBeforeSave;
        public event WindowEventHandler WindowActivate;
        public event WindowEventHandler WindowDeactivate;

        event QuitEventHandler ApplicationEvents.Quit
        {
            add { quit += value; }
            remove { quit -= value; }
        }

        public Documents Documents { get { return documents; } }
        public Dialogs Dialogs { get { return dialogs; } }
        public RecentFiles RecentFiles { get { return recentFiles; } }
        public string Version { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// Always 0 here, whereas Word counts the files queued for background saving.
        /// </summary>
        public int BackgroundSavingStatus { get { return 0; } }
        public object WordBasic { get; private set; }

        /// <summary>Throws when no document is open, as the host does.</summary>
        public Document ActiveDocument
        {
            // This stub throws InvalidOperationException, where Word raises a COMException.
            get
            {
                if (activeDocument == null)
                {
                    throw new InvalidOperationException("This command is not available because no document is open.");
                }
                return activeDocument;
            }
        }

        public void Activate() { }

        /// <summary>
        /// Merges the revised copy into the original (or into a new document). The stand-in has no text
        /// model: the merged document takes the revised file's content and is left unsaved.
        /// </summary>
        public Document MergeDocuments(Document OriginalDocument, Document RevisedDocument, WdCompareDestination Destination, WdGranularity Granularity,
            bool CompareFormatting, bool CompareCaseChanges, bool CompareWhitespace, bool CompareTables, bool CompareHeaders, bool CompareFootnotes,
            bool CompareTextboxes, bool CompareFields, bool CompareComments, bool CompareMoves, string OriginalAuthor, string RevisedAuthor, WdMergeFormatFrom FormatFrom)
        {
            Document result = OriginalDocument;
            if (Destination == WdCompareDestination.wdCompareDestinationNew)
            {
                result = documents.Add();
            }
            result.TakeContentFrom(RevisedDocument.FullName);
            return result;
        }

        /// <summary>
        /// SaveChanges, OriginalFormat and RouteDocument are ignored: each document is closed
        /// unsaved, and one whose DocumentBeforeClose handler cancels stays open.
        /// </summary>
        void _Application.Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (quit != null) quit();
            foreach (Document doc in new List<Document>(documents.Items))
            {
                doc.Close();
            }
        }

        internal void Activate(Document doc)
        {
            if (activeDocument == doc)
            {
                return;
            }
            Document previous = activeDocument;
            activeDocument = doc;
            if (previous != null && WindowDeactivate != null) WindowDeactivate(previous, previous.ActiveWindow);
            if (doc != null && WindowActivate != null) WindowActivate(doc, doc.ActiveWindow);
        }

        internal void RaiseNew(Document doc) { if (NewDocument != null) NewDocument(doc); }
        internal void RaiseOpen(Document doc) { if (DocumentOpen != null) DocumentOpen(doc); }

        internal bool RaiseBeforeSave(Document doc, bool saveAsUI)
        {
            bool cancel = false;
            if (DocumentBeforeSave != null) DocumentBeforeSave(doc, ref saveAsUI, ref cancel);
            return cancel;
        }

        internal bool RaiseBeforeClose(Document doc)
        {
            bool cancel = false;
            if (DocumentBeforeClose != null) DocumentBeforeClose(doc, ref cancel);
            return cancel;
        }

        internal void Closed(Document doc)
        {
            documents.Items.Remove(doc);
            if (activeDocument == doc)
            {
                activeDocument = null;
                Activate(documents.Items.Count > 0 ? documents.Items[documents.Items.Count - 1] : null);
            }
        }
    }

    /// <summary>The late-bound WordBasic object; the stand-in never autosaves.</summary>
    public partial class WordBasicObject
    {
        public int IsAutosaveEvent { get { return 0; } }
    }

    public partial class Documents : IEnumerable
    {
        private readonly Application application;
        internal readonly List<Document> Items = new List<Document>();

        internal Documents(Application application)
        {
            this.application = application;
        }

        public int Count { get { return Items.Count; } }

        /// <summary>
        /// A missing file throws FileNotFoundException here, unlike Word, which raises a
        /// COMException; every argument but FileName is ignored, Visible included.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = Convert.ToString(FileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Word could not open the file.", path);
            }
            Document doc = new Document(application, path);
            Items.Add(doc);
            application.Activate(doc);
            application.RaiseOpen(doc);
            return doc;
        }

        /// <summary>A new blank document, as the host's New command makes it.</summary>
        public Document Add()
        {
            Document doc = new Document(application, null);
            Items.Add(doc);
            application.Activate(doc);
            application.RaiseNew(doc);
            return doc;
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public partial interface _Document
    {
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    /// <summary>The document event whose name clashes with the Close method.</summary>
    public partial interface DocumentEvents
    {
        event CloseEventHandler Close;
    }

    public partial class Document : _Document, DocumentEvents
    {
        private static int untitledCount;
        private readonly Application application;
        private string fullName;
        private string contentSource;
        private CloseEventHandler close;

        internal Document(Application application, string fileName)
        {
            this.application = application;
            fullName = fileName ?? "Document" + (++untitledCount);
            Saved = fileName != null;
            ActiveWindow = new Window();
        }

        event CloseEventHandler DocumentEvents.Close
        {
            add { close += value; }
            remove { close -= value; }
        }

        public Application Application { get { return application; } }
        public Window ActiveWindow { get; private set; }
        public string FullName { get { return fullName; } }
        public string Name { get { return System.IO.Path.GetFileName(fullName); } }
        public string Path
        {
            get { return System.IO.Path.IsPathRooted(fullName) ? System.IO.Path.GetDirectoryName(fullName) : string.Empty; }
        }
        public bool Saved { get; set; }
        /// <summary>
        /// Always false here, whereas Word gives true while an AutoSave is running.
        /// </summary>
        public bool IsInAutosave { get { return false; } }
        public bool TrackRevisions { get; set; }
        public bool ShowRevisions { get; set; }

        public void Activate()
        {
            application.Activate(this);
        }

        /// <summary>
        /// A document never saved throws here, whereas Word shows its Save As dialog to ask for a
        /// name.
        /// </summary>
        public void Save()
        {
            if (Path == string.Empty)
            {
                throw new InvalidOperationException("A new document must be saved with SaveAs.");
            }
            if (application.RaiseBeforeSave(this, false))
            {
                return;
            }
            Write(fullName);
            Saved = true;
        }

        /// <summary>
        /// Whatever FileFormat is, the source file's bytes are copied with no conversion, and every
        /// other argument is ignored.
        /// </summary>
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            if (application.RaiseBeforeSave(this, false))
            {
                return;
            }
            string target = Convert.ToString(FileName);
            Write(target);
            // A fixed-format export leaves the document bound to its own file.
            if (!(FileFormat is WdSaveFormat))
            {
                fullName = target;
                Saved = true;
            }
        }

        public void SaveAs(object FileName)
        {
            object missing = System.Reflection.Missing.Value;
            SaveAs(ref FileName, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
        }

        /// <summary>Reads the document again from its file, dropping unsaved changes.</summary>
        public void Reload()
        {
            contentSource = null;
            Saved = true;
        }

        /// <summary>
        /// This stub only turns tracking off, whereas Word accepts each tracked change and leaves
        /// TrackRevisions as it was.
        /// </summary>
        public void AcceptAllRevisions()
        {
            TrackRevisions = false;
        }

        public void Close()
        {
            if (application.RaiseBeforeClose(this))
            {
                return;
            }
            if (close != null) close();
            application.Closed(this);
        }

        /// <summary>Closes the document, saving it first when SaveChanges is true.</summary>
        public void Close(object SaveChanges)
        {
            if (SaveChanges is bool && (bool)SaveChanges && Path != string.Empty)
            {
                Save();
            }
            Close();
        }

        void _Document.Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            Close(SaveChanges);
        }

        internal void TakeContentFrom(string path)
        {
            contentSource = path;
            Saved = false;
        }

        private void Write(string target)
        {
            string source = contentSource ?? fullName;
            if (File.Exists(source))
            {
                if (!string.Equals(System.IO.Path.GetFullPath(source), System.IO.Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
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

    public partial class Window
    {
        public Window()
        {
            Visible = true;
        }

        public bool Visible { get; set; }
    }

    public partial class Dialogs
    {
        private readonly Application application;

        internal Dialogs(Application application)
        {
            this.application = application;
        }

        public Dialog this[WdWordDialog Index] { get { return new Dialog(application, Index); } }
    }

    /// <summary>
    /// A built-in dialog. The stand-in shows nothing: the Save As dialog saves the active document
    /// under its own name in the current folder, as if the user accepted the suggestion.
    /// </summary>
    public partial class Dialog
    {
        private readonly Application application;
        private readonly WdWordDialog type;

        internal Dialog(Application application, WdWordDialog type)
        {
            this.application = application;
            this.type = type;
        }

        public int Show(ref object TimeOut)
        {
            return Show(TimeOut);
        }

        /// <summary>
        /// TimeOut is ignored, and any dialog but Save As returns 0, Word's value for Cancel,
        /// without doing anything.
        /// </summary>
        public int Show(object TimeOut)
        {
            if (type != WdWordDialog.wdDialogFileSaveAs)
            {
                return 0;
            }
            Document doc = application.ActiveDocument;
            object file = System.IO.Path.Combine(Environment.CurrentDirectory, doc.Name);
            object missing = System.Reflection.Missing.Value;
            doc.SaveAs(ref file, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
            return -1;
        }
    }

    public partial class RecentFiles
    {
        private readonly List<string> items = new List<string>();

        public int Count { get { return items.Count; } }

        public object Add(ref object Document, ref object ReadOnly)
        {
            string name = Document is Document ? ((Document)Document).FullName : Convert.ToString(Document);
            items.Remove(name);
            items.Insert(0, name);
            return name;
        }
    }
}
