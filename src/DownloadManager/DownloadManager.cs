/*
 * Downloads one URL synchronously into a file resolved against either the temporary or the
 * program-data folder, and reports the outcome as a ProgressEventArgs. The result starts as
 * Success and is switched to Failed, with a message, by a non-success HTTP status or by any
 * exception from path building, the request or the file write. The event is raised after the try
 * block, so every path reaches it with the final status.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Torritix.SupportAssist.Client.SecurityHelper;

namespace Torritix.SupportAssist.Client.DownloadManager
{
    /// <summary>
    /// Writes a URL's body to a file under a base location and raises DownloadCompleted exactly
    /// once, whatever the outcome.
    /// </summary>
    public class DownloadManager : IDownloadManager
    {
        /// <summary>
        /// Source of a new HttpClient for each call; the proxy given to DownLoad is passed straight
        /// to it.
        /// </summary>
        private readonly IHttpClientFactoryExtn _httpClientFactory;

        public event EventHandler<ProgressEventArgs> DownloadCompleted;

        public DownloadManager(ICertificateUtility certificateUtility,
                               IHttpClientFactoryExtn httpClientFactory,
                               INetworkConnectionChecker networkConnectionChecker,
                               IPartialFileManager partialFileManager,
                               IProjectTypeHelper projectTypeHelper)
        {
            _httpClientFactory = httpClientFactory;
        }

        public void DownLoad(string url, EBaseLocation baseLocation, string outputFile, WebProxy proxy)
        {
            ProgressEventArgs result = new ProgressEventArgs { Status = EDownloadStatus.Success };
            try
            {
                string basePath = baseLocation == EBaseLocation.TemporaryDownloadDirectory
                                  ? DownloadManagerConstant.TemporaryDownloadDirectory
                                  : DownloadManagerConstant.SupportAssistProgramDataDirectory;
                // An absolute outputFile stands alone.
                string filePath = Path.Combine(basePath, outputFile);

                // GetAwaiter().GetResult() blocks the caller until the response headers arrive;
                // client and response are both disposed before the event fires.
                using (HttpClient client = _httpClientFactory.CreateClient(proxy))
                using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // Creates the whole parent chain, so outputFile may contain subfolders; an
                        // existing folder is left as it is.
                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                        using (FileStream file = File.Create(filePath))
                        {
                            // Copies the body synchronously; File.Create truncates any file of the
                            // same name left from an earlier download.
                            response.Content.CopyTo(file, null, default);
                        }
                    }
                    else
                    {
                        result.Status = EDownloadStatus.Failed;
                        // For example a 404 gives "HTTP 404 Not Found"; no file is created or
                        // truncated on this branch.
                        result.Message = $"HTTP {(int)response.StatusCode} {response.ReasonPhrase}";
                    }
                }
            }
            catch (Exception ex)
            {
                result.Status = EDownloadStatus.Failed;
                result.Message = ex.Message;
            }
            // With no subscriber the result is dropped.
            DownloadCompleted?.Invoke(this, result);
        }
    }
}
