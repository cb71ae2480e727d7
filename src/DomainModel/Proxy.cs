/*
 * Address, port and credentials that ProxyUtility turns into a WebProxy, or null without an
 * Address.
 */
namespace Torritix.SupportAssist.Client.DomainModel
{
    /// <summary>
    /// The caller's proxy settings.
    /// </summary>
    public class Proxy
    {
        public string Address { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
