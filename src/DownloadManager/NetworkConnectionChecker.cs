/*
 * Member-less implementation of INetworkConnectionChecker, passable to DownloadManager's
 * constructor.
 */
namespace Torritix.SupportAssist.Client.DownloadManager
{
    public class NetworkConnectionChecker : INetworkConnectionChecker
    {
    }
}
