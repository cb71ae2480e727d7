using System.Net;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// Turns the caller's proxy settings into a WebProxy.
    /// </summary>
    public static class ProxyUtility
    {
        /// <summary>
        /// Null for no proxy; otherwise a WebProxy, with credentials when a user name is set.
        /// </summary>
        public static WebProxy ConvertProxyToWebProxy(Proxy proxy)
        {
            if (proxy == null || string.IsNullOrEmpty(proxy.Address))
                return null;

            WebProxy webProxy = new WebProxy(proxy.Address, proxy.Port);
            if (!string.IsNullOrEmpty(proxy.UserName))
            {
                webProxy.Credentials = new NetworkCredential(proxy.UserName, proxy.Password);
            }
            return webProxy;
        }
    }
}
