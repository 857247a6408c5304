// Stand-in for SharpShell (not served here): the file attribute flags Explorer passes with a path, and
// the icon-overlay interface Explorer calls on an overlay handler. Plain managed types, no COM host.
using System;

namespace SharpShell.Interop
{
    /// <summary>
    /// File attributes of the path Explorer asks about (the Windows FILE_ATTRIBUTE_* flags).
    /// </summary>
    [Flags]
    public enum FILE_ATTRIBUTE : uint
    {
        FILE_ATTRIBUTE_READONLY = 0x00000001,
        FILE_ATTRIBUTE_HIDDEN = 0x00000002,
        FILE_ATTRIBUTE_SYSTEM = 0x00000004,
        FILE_ATTRIBUTE_DIRECTORY = 0x00000010,
        FILE_ATTRIBUTE_ARCHIVE = 0x00000020,
        FILE_ATTRIBUTE_DEVICE = 0x00000040,
        FILE_ATTRIBUTE_NORMAL = 0x00000080,
        FILE_ATTRIBUTE_TEMPORARY = 0x00000100,
        FILE_ATTRIBUTE_SPARSE_FILE = 0x00000200,
        FILE_ATTRIBUTE_REPARSE_POINT = 0x00000400,
        FILE_ATTRIBUTE_COMPRESSED = 0x00000800,
        FILE_ATTRIBUTE_OFFLINE = 0x00001000,
        FILE_ATTRIBUTE_NOT_CONTENT_INDEXED = 0x00002000,
        FILE_ATTRIBUTE_ENCRYPTED = 0x00004000
    }

    /// <summary>
    /// What Explorer calls on an icon overlay handler: whether a path gets the overlay, where the
    /// overlay icon is, and the handler's priority. Return values are S_OK (0) or S_FALSE (1).
    /// </summary>
    public interface IShellIconOverlayIdentifier
    {
        int IsMemberOf(string pwszPath, FILE_ATTRIBUTE dwAttrib);

        int GetOverlayInfo(out string pwszIconFile, out int pIndex);

        int GetPriority(out int pPriority);
    }
}
