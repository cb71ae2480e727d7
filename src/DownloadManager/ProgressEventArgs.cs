using System;

namespace Torritix.SupportAssist.Client.DownloadManager
{
    /// <summary>
    /// How a download ended, with the reason when it failed.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public EDownloadStatus Status { get; set; }
        public string Message { get; set; }
    }
}
