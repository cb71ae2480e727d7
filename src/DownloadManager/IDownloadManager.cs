using System;
using System.Net;

namespace Torritix.SupportAssist.Client.DownloadManager
{
    /// <summary>
    /// Downloads a URL to a file and reports the end through DownloadCompleted.
    /// </summary>
    public interface IDownloadManager
    {
        event EventHandler<ProgressEventArgs> DownloadCompleted;
        void DownLoad(string url, EBaseLocation baseLocation, string outputFile, WebProxy proxy);
    }
}
