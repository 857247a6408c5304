using System;

namespace ProgressBar
{
    /// <summary>
    /// One queued download, as stored (BinaryFormatter) in the FenroDorFileDownload.bin list.
    /// FileSize is the size as text, empty until the server reports it.
    /// </summary>
    [Serializable]
    public class FileDownloadInfo
    {
        public string FileName { get; set; }
        public string FileSize { get; set; } = string.Empty;
        public string FileDownloadURL { get; set; }
        public string FileDownloadPath { get; set; }
        public bool isCanceled { get; set; }
    }
}
