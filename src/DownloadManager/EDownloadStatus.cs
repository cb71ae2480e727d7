/*
 * DownloadManager reports Success unless an HTTP status or exception sets Failed.
 */
namespace Torritix.SupportAssist.Client.DownloadManager
{
    public enum EDownloadStatus
    {
        Success,
        Failed
    }
}
