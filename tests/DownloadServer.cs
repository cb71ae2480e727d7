/*
 * Runs a loopback HTTP server that hands out in-memory copies of test data files, shared by every
 * test class in the "AutoUpdate" collection. The constructor picks a free port, starts listening,
 * launches the request loop in the background and publishes the base URL through the
 * AUTOUPDATE_FTP_SERVER_PATH environment variable. Tests register files with ServeCatalogFile.
 * Listen answers each request from the shared dictionary until Dispose closes the listener, and
 * Dispose then wipes the program-data directory that the downloads filled.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.DownloadManager;
using Torritix.SupportAssist.Client.Utilities.Contracts;
using Xunit;

namespace AutoUpdateUtilities.Tests
{
    /// <summary>
    /// Serves files on 127.0.0.1 and points AutoUpdateConstants at it, before any test touches it.
    /// </summary>
    public sealed class DownloadServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Keys are absolute URL paths such as "/serviceability/catalog/Policy.cab". The dictionary
        /// is concurrent because tests write it while the background loop reads it.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> _files = new ConcurrentDictionary<string, byte[]>();

        public DownloadServer()
        {
            // Binding to port 0 lets the OS choose a free port. The probe is stopped right after
            // reading the port, so HttpListener can claim that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string baseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _listener.Prefixes.Add(baseUrl);
            _listener.Start();
            Task.Run(Listen);
            Environment.SetEnvironmentVariable("AUTOUPDATE_FTP_SERVER_PATH", baseUrl);
        }

        /// <summary>
        /// Serves a file of tests/data under serviceability/catalog/name; null stops serving it.
        /// </summary>
        public void ServeCatalogFile(string name, string dataFile)
        {
            string path = "/serviceability/catalog/" + name;
            // A null data file unregisters the path, so requests for it get a 404 from Listen.
            if (dataFile == null)
                _files.TryRemove(path, out _);
            else
                _files[path] = File.ReadAllBytes(DataFile(dataFile));
        }

        /// <summary>
        /// Data files are expected in a "data" folder beside the test binaries.
        /// </summary>
        public static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

        private async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                // Closing the listener in Dispose makes this await throw, which ends the loop.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                if (_files.TryGetValue(context.Request.Url.AbsolutePath, out byte[] body))
                    await context.Response.OutputStream.WriteAsync(body);
                else
                    context.Response.StatusCode = 404;
                // Closing the response sends it, for found and missing files alike.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Also ends the Listen loop.
            _listener.Close();
            if (Directory.Exists(DownloadManagerConstant.SupportAssistProgramDataDirectory))
                Directory.Delete(DownloadManagerConstant.SupportAssistProgramDataDirectory, true);
        }
    }

    [CollectionDefinition("AutoUpdate")]
    public class AutoUpdateCollection : ICollectionFixture<DownloadServer>
    {
    }

    /// <summary>
    /// The caller's settings: AllowRevisionUpgrade as the test sets it.
    /// </summary>
    public class TestRegistry : IRegistryUtility
    {
        public string AllowRevisionUpgrade { get; set; }

        /// <summary>
        /// Every other setting name reads as null.
        /// </summary>
        public string GetPropertyValue(string name) => name == "AllowRevisionUpgrade" ? AllowRevisionUpgrade : null;
    }
}
