/*
 * Member-less implementation of IPartialFileManager, passable to DownloadManager's constructor.
 */
namespace Torritix.SupportAssist.Client.DownloadManager
{
    public class PartialFileManager : IPartialFileManager
    {
    }
}
