/*
 * Groups the data given to the shell to execute a file, with fields in the order of the Win32
 * SHELLEXECUTEINFO structure, so reordering them changes the layout.
 */
namespace DorteVan
{
    using System;

    /// <summary>
    /// Data passed to the shell when executing a file.
    /// </summary>
    [Serializable]
    public struct ShellExecuteInfo
    {
        public int Size;
        public uint Mask;
        public IntPtr hwnd;
        public string Verb;
        public string File;
        public string Parameters;
        public string Directory;
        public uint Show;
        public IntPtr InstApp;
        public IntPtr IDList;
        public string Class;
        public IntPtr hkeyClass;
        public uint HotKey;
        public IntPtr Icon;
        public IntPtr Monitor;
    }
}
