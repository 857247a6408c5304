// Stand-in for Microsoft PowerPoint's object model (namespace Microsoft.Office.Interop.PowerPoint).
// PowerPoint is a host program that can't be had here. This plain stand-in keeps presentations as
// files: opening, saving, copying and closing them and raising the application events an add-in
// listens to, with no slide content of its own. Only the members the parts call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// Imitates PowerPoint with presentations as plain files: saving copies bytes, accepting a
    /// merge swaps the copy source, and the opening, saving and closing events are raised in place
    /// of the host's.
    /// </summary>
    public delegate void PresentationEventHandler(Presentation Pres);
    public delegate void PresentationCancelEventHandler(Presentation Pres, ref bool Cancel);
    public delegate void PresentationWindowEventHandler(Presentation Pres, DocumentWindow Wn);

    public enum PpSaveAsFileType
    {
        ppSaveAsDefault = 11,
        ppSaveAsXPS = 33
    }

    public enum PpAlertLevel
    {
        ppAlertsNone = 1,
        ppAlertsAll = 2
    }

    public partial class Application
    {
        private readonly Presentations presentations;
        private Presentation activePresentation;

        public Application()
        {
            presentations = new Presentations(this);
            DisplayAlerts = PpAlertLevel.ppAlertsAll;
            // A fixed value here, whereas PowerPoint reports the version that is installed.
            Version = "16.0";
        }

        public event PresentationEventHandler NewPresentation;
        public event PresentationEventHandler AfterNewPresentation;
        public event PresentationEventHandler PresentationOpen;
        public event PresentationEventHandler AfterPresentationOpen;
        public event PresentationCancelEventHandler PresentationBeforeClose;
        public event PresentationEventHandler PresentationClose;
        public event PresentationEventHandler PresentationSave;
        public event PresentationWindowEventHandler WindowActivate;
        public event PresentationWindowEventHandler WindowDeactivate;

        public Presentations Presentations { get { return presentations; } }
        public PpAlertLevel DisplayAlerts { get; set; }
        public string Version { get; set; }

        /// <summary>Throws when no presentation is open, as the host does.</summary>
        public Presentation ActivePresentation
        {
            // This stub throws InvalidOperationException, where PowerPoint raises a COMException.
            get
            {
                if (activePresentation == null)
                {
                    throw new InvalidOperationException("No presentation is active.");
                }
                return activePresentation;
            }
        }

        public void Activate() { }

        public FileDialog get_FileDialog(MsoFileDialogType Type)
        {
            return new FileDialog(Type);
        }

        internal void Activate(Presentation pres)
        {
            if (activePresentation == pres)
            {
                return;
            }
            Presentation previous = activePresentation;
            activePresentation = pres;
            if (previous != null && WindowDeactivate != null) WindowDeactivate(previous, previous.Window);
            if (pres != null && WindowActivate != null) WindowActivate(pres, pres.Window);
        }

        internal void RaiseNew(Presentation pres)
        {
            if (NewPresentation != null) NewPresentation(pres);
            if (AfterNewPresentation != null) AfterNewPresentation(pres);
        }

        internal void RaiseOpen(Presentation pres)
        {
            if (PresentationOpen != null) PresentationOpen(pres);
            if (AfterPresentationOpen != null) AfterPresentationOpen(pres);
        }

        internal void RaiseSave(Presentation pres)
        {
            if (PresentationSave != null) PresentationSave(pres);
        }

        internal bool RaiseBeforeClose(Presentation pres)
        {
            bool cancel = false;
            if (PresentationBeforeClose != null) PresentationBeforeClose(pres, ref cancel);
            return cancel;
        }

        internal void RaiseClose(Presentation pres)
        {
            if (PresentationClose != null) PresentationClose(pres);
        }

        internal void Closed(Presentation pres)
        {
            presentations.Remove(pres);
            if (activePresentation == pres)
            {
                activePresentation = null;
                Activate(presentations.Count > 0 ? presentations[presentations.Count] : null);
            }
        }
    }

    public partial class Presentations : IEnumerable
    {
        private readonly Application application;
        private readonly List<Presentation> items = new List<Presentation>();

        internal Presentations(Application application)
        {
            this.application = application;
        }

        public int Count { get { return items.Count; } }

        /// <summary>One-based, like the host's collections.</summary>
        public Presentation this[int Index] { get { return items[Index - 1]; } }

        /// <summary>
        /// ReadOnly, Untitled and WithWindow are ignored, so every presentation gets a window and
        /// is activated, and a name holding "://" is accepted without any check.
        /// </summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            if (!File.Exists(FileName) && !FileName.Contains("://"))
            {
                throw new FileNotFoundException("PowerPoint could not open the file.", FileName);
            }
            Presentation pres = new Presentation(application, FileName);
            items.Add(pres);
            application.Activate(pres);
            application.RaiseOpen(pres);
            return pres;
        }

        /// <summary>A new untitled presentation, as the host's New command makes it.</summary>
        public Presentation Add()
        {
            Presentation pres = new Presentation(application, null);
            items.Add(pres);
            application.Activate(pres);
            application.RaiseNew(pres);
            return pres;
        }

        internal void Remove(Presentation pres)
        {
            items.Remove(pres);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public partial interface _Presentation
    {
        void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts);
    }

    public partial class Presentation : _Presentation
    {
        private static int untitledCount;
        private readonly Application application;
        private string fullName;
        private string mergeSource;
        private string contentSource;

        internal Presentation(Application application, string fileName)
        {
            this.application = application;
            fullName = fileName ?? "Presentation" + (++untitledCount);
            Saved = fileName == null ? MsoTriState.msoFalse : MsoTriState.msoTrue;
            Window = new DocumentWindow();
        }

        public Application Application { get { return application; } }
        internal DocumentWindow Window { get; private set; }

        public string FullName { get { return fullName; } }
        public string Name { get { return System.IO.Path.GetFileName(fullName); } }
        public string Path
        {
            get { return System.IO.Path.IsPathRooted(fullName) ? System.IO.Path.GetDirectoryName(fullName) : string.Empty; }
        }

        public MsoTriState Saved { get; set; }
        public bool InMergeMode { get; private set; }

        public void Save()
        {
            if (Path == string.Empty)
            {
                throw new InvalidOperationException("An untitled presentation must be saved with SaveAs.");
            }
            application.RaiseSave(this);
            Write(fullName);
            Saved = MsoTriState.msoTrue;
        }

        /// <summary>
        /// FileFormat and EmbedTrueTypeFonts are ignored: the file is copied as it is, with no
        /// conversion even for ppSaveAsXPS.
        /// </summary>
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            application.RaiseSave(this);
            Write(FileName);
            fullName = FileName;
            Saved = MsoTriState.msoTrue;
        }

        /// <summary>Marks the changes of another copy of this presentation for review.</summary>
        public void Merge(string Path)
        {
            if (!File.Exists(Path))
            {
                throw new FileNotFoundException("PowerPoint could not merge the file.", Path);
            }
            InMergeMode = true;
            mergeSource = Path;
            Saved = MsoTriState.msoFalse;
        }

        /// <summary>Accepts the merged changes: the merged copy becomes this presentation's content.</summary>
        public void AcceptAll()
        {
            if (mergeSource != null)
            {
                contentSource = mergeSource;
            }
        }

        public void EndReview()
        {
            InMergeMode = false;
            mergeSource = null;
        }

        public void Close()
        {
            if (application.RaiseBeforeClose(this))
            {
                return;
            }
            application.RaiseClose(this);
            application.Closed(this);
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

    public partial class DocumentWindow
    {
    }
}
