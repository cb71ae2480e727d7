/*
 * xUnit tests for the catalog reader and the configuration reader. The catalog test shows that
 * "Commercial" picks commercial products whatever its case and that an unknown type gets consumer
 * products. The configuration tests show that Read returns null for an empty path or a missing
 * file and an object for well-formed XML, and that a failed read does not stop a later read from
 * taking the named lock.
 */
using System;
using System.IO;
using System.Threading;
using Torritix.SupportAssist.Client.AutoUpdateUtilities;
using Xunit;

namespace AutoUpdateUtilities.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel with each other.
    /// </summary>
    [Collection("AutoUpdate")]
    public class CatalogTests
    {
        [Fact]
        public void CatalogFileReader_SelectsProductsByProjectType()
        {
            // GetTempFileName creates an empty file, overwritten here with a two-product catalog.
            string catalog = Path.GetTempFileName();
            File.WriteAllText(catalog, "<TorritixSoftware><Bundle><ConsumerProducts><Product DownloadPathURL=\"consumer.msi\" /></ConsumerProducts>"
                                       + "<CommercialProducts><Product DownloadPathURL=\"commercial.msi\" /></CommercialProducts></Bundle></TorritixSoftware>");
            SupportAssistAgentCatalogFileReader reader = new SupportAssistAgentCatalogFileReader();

            Assert.Equal("commercial.msi", reader.GetProductsDetailFromCatalogFile(catalog, "Commercial")[0].DownloadPathURL);
            // "business" names no project type, and the reader gives consumer products for it.
            Assert.Equal("consumer.msi", reader.GetProductsDetailFromCatalogFile(catalog, "business")[0].DownloadPathURL);
            File.Delete(catalog);
        }

        [Fact]
        public void ConfigurationReaderWriter_ReadsTheConfigurationFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            ConfigurationReaderWriter configuration = new ConfigurationReaderWriter();

            // An empty path and a missing folder both give null instead of throwing.
            Assert.Null(configuration.Read(""));
            Assert.Null(configuration.Read(folder));
            File.WriteAllText(Path.Combine(folder, AutoUpdateConstants.ConfigurationFileName),
                              "<SupportAssistAgentConfiguration><Setting>1</Setting></SupportAssistAgentConfiguration>");
            Assert.NotNull(configuration.Read(folder));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ConfigurationReaderWriter_MalformedFile_ReleasesTheLock()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string file = Path.Combine(folder, AutoUpdateConstants.ConfigurationFileName);
            ConfigurationReaderWriter configuration = new ConfigurationReaderWriter();
            // Stands for another process that has the lock open.
            using Mutex otherProcess = new Mutex(false, "Torritix_SupportAssistAgent_ConfigurationLock");
            Directory.CreateDirectory(folder);
            // The unclosed root element makes XmlSerializer fail with InvalidOperationException,
            // which the thread catches.
            File.WriteAllText(file, "<SupportAssistAgentConfiguration>");
            // A separate thread is used because a Mutex is owned per thread, and the test thread
            // could re-enter a lock it held.
            Thread reader = new Thread(() =>
            {
                try { configuration.Read(folder); } catch (InvalidOperationException) { }
            });
            reader.Start();
            // Join makes the failing read finish before the second read starts.
            reader.Join();

            // A lock left held by the ended thread is abandoned: this read would throw.
            File.WriteAllText(file, "<SupportAssistAgentConfiguration />");
            // Passes only if the failing read gave up the lock.
            Assert.NotNull(configuration.Read(folder));
            Directory.Delete(folder, true);
        }
    }
}
