/*
 * DownloadManager asks it for a new HttpClient per download and disposes it.
 */
using System.Net;
using System.Net.Http;

namespace Torritix.SupportAssist.Client.DownloadManager
{
    public interface IHttpClientFactoryExtn
    {
        HttpClient CreateClient(WebProxy proxy);
    }
}
