namespace DorteVan.HelperClasses
{
    /// <summary>
    /// One progress report of the sync engine, as it arrives in a "fenrodorsync=" packet (JSON, enums as
    /// numbers). fenrodorsync names the event: SyncStatus, StartSync, PrepareStartSync, EndSync,
    /// PrepareEndSync, Discovering, socketconnected, quitingsync, BlacklistEmpty, fullfolderdeleted.
    /// </summary>
    public class FileSyncProgress
    {
        public string fenrodorsync { get; set; }
        public string Folder_ID { get; set; }
        public string OriginalFileName { get; set; }
        public string RenameTarget { get; set; }
        public bool IsDirectory { get; set; }
        public csync_instructions_e CSYNC_INSTRUCTION { get; set; }
        public Status FileStatus { get; set; }
        public Direction FileDirection { get; set; }
        public int HttpErrorCode { get; set; }
        public string ErrorString { get; set; }
        public long CompletedFileCount { get; set; }
        public long TotalFileCount { get; set; }
        public long CompletedSize { get; set; }
        public long TotalSize { get; set; }
        public string TotalTimeEstimate { get; set; }
    }
}
