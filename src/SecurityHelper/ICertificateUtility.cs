namespace Torritix.SupportAssist.Client.SecurityHelper
{
    /// <summary>
    /// Certificate checks, handed in by the caller and on to the download manager.
    /// </summary>
    public interface ICertificateUtility
    {
    }
}
