using System.Net;
using System.Net.Http;

namespace Torritix.SupportAssist.Client.DownloadManager
{
    /// <summary>
    /// Creates a client through the given proxy, or a direct one when there is none.
    /// </summary>
    public class LegacyHttpClientFactory : IHttpClientFactoryExtn
    {
        public HttpClient CreateClient(WebProxy proxy)
        {
            return new HttpClient(new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null });
        }
    }
}
