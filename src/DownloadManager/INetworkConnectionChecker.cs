/*
 * An interface with no members, taken by DownloadManager's constructor.
 */
namespace Torritix.SupportAssist.Client.DownloadManager
{
    public interface INetworkConnectionChecker
    {
    }
}
