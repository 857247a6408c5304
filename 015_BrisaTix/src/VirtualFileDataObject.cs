namespace BrisaTix
{
    /// <summary>
    /// Data object for dragging files that exist only on the server; NewSidePanel names it in its
    /// drag-and-drop delegate signatures and calls none of its members.
    /// </summary>
    public class VirtualFileDataObject
    {
        public class FileDescriptor
        {
        }
    }
}
