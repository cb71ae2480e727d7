/*
 * Download, cab extraction and directory preparation that AutoUpdate routes through, each
 * reporting success as a bool.
 */
using Torritix.SupportAssist.Client.DownloadManager;
using Torritix.SupportAssist.Client.SecurityHelper;
using System.Net;
namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    public interface IAutoUpdateWrapper
    {
        bool DownLoad(string url, EBaseLocation baseLocation, string outputFile, WebProxy proxy, ICertificateUtility certificateUtility);
        bool Decompress(string filePath, string decompressFilePath);
        bool CheckandCreateDirectory(string dirPath, bool deleteFiles = true);
    }
}
