// Stand-in for the Microsoft Office shared library (namespace Microsoft.Office.Core): the ribbon
// interfaces the add-ins implement or are handed, the file dialog, the tri-state enum and the
// accessibility interface the ribbon tab lookup walks. Office itself is a host program that can't be
// had here; these are plain stand-ins with only the members the parts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Core
{
    public partial interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public partial interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public partial interface IRibbonControl
    {
        string Id { get; }
    }

    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoTriStateMixed = -2
    }

    public enum MsoFileDialogType
    {
        msoFileDialogSaveAs = 2
    }

    /// <summary>
    /// The host's file dialog. The stand-in shows nothing: Show accepts the initial file name (in the
    /// current folder when it has no folder) as the user's choice.
    /// </summary>
    public partial class FileDialog
    {
        public FileDialog(MsoFileDialogType type)
        {
            DialogType = type;
            SelectedItems = new FileDialogSelectedItems();
        }

        public MsoFileDialogType DialogType { get; private set; }
        public string InitialFileName { get; set; }
        public FileDialogSelectedItems SelectedItems { get; private set; }

        public int Show()
        {
            if (string.IsNullOrEmpty(InitialFileName))
            {
                return 0;
            }
            SelectedItems.Add(Path.GetFullPath(InitialFileName));
            return -1;
        }
    }

    public partial class FileDialogSelectedItems
    {
        private readonly List<string> items = new List<string>();

        public int Count { get { return items.Count; } }

        /// <summary>One-based, like the host's collections.</summary>
        public string Item(int Index)
        {
            return items[Index - 1];
        }

        internal void Add(string item)
        {
            items.Add(item);
        }
    }

    /// <summary>
    /// Accessibility object of a window element. The host hands these out for its ribbon; the
    /// indexer reads the element's name.
    /// </summary>
    public partial interface IAccessible
    {
        int accChildCount { get; }

        [IndexerName("accName")]
        string this[object varChild] { get; }

        object get_accRole(object varChild);
        object get_accState(object varChild);
        void accDoDefaultAction(object varChild);
    }
}
