/*
 * Member-less implementation of IProjectTypeHelper, passable to DownloadManager's constructor.
 */
namespace Torritix.SupportAssist.Client.DownloadManager
{
    public class SaProjectTypeHelper : IProjectTypeHelper
    {
    }
}
