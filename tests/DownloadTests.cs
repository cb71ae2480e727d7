/*
 * Checks AutoUpdate's cabinet extraction, its downloads into fixed program-data and temporary
 * locations, and its cleanup, using files served by the shared DownloadServer fixture. Because of
 * the "AutoUpdate" collection, these tests run one after another with UpdateCheckTests and share
 * that server and the static AutoUpdateConstants fields. Several tests first set a static flag or
 * exit code to the opposite of the expected value, so the assertion can only pass if the call
 * under test wrote it.
 */
using System;
using System.IO;
using Torritix.SupportAssist.Client.AutoUpdateUtilities;
using Torritix.SupportAssist.Client.DownloadManager;
using Torritix.SupportAssist.Client.Utilities;
using Xunit;

namespace AutoUpdateUtilities.Tests
{
    [Collection("AutoUpdate")]
    public class DownloadTests
    {
        private readonly DownloadServer _server;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own AutoUpdate.
        /// The only setting it reads comes from TestRegistry, whose AllowRevisionUpgrade stays null
        /// here.
        /// </summary>
        private readonly AutoUpdate _autoUpdate = new AutoUpdate(null, new TestRegistry());
        /// <summary>
        /// Captured once per process. Every expected path in these tests is built under it.
        /// </summary>
        private static readonly string ProgramData = DownloadManagerConstant.SupportAssistProgramDataDirectory;

        public DownloadTests(DownloadServer server)
        {
            _server = server;
        }

        [Fact]
        public void DeCompressCabFile_ExtractsMsZipFilesWithTheirPaths()
        {
            // A fresh GUID-named folder keeps runs from colliding and leaves nothing from earlier
            // runs to satisfy the checks.
            string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            // nested.cab holds readme.txt at its root and rules.txt under Rules/Scan, so
            // extraction must recreate the folders.
            Assert.True(_autoUpdate.DeCompressCabFile(DownloadServer.DataFile("nested.cab"), target));

            Assert.Equal("top level file\n", File.ReadAllText(Path.Combine(target, "readme.txt")));
            // 56 KB over two MSZIP blocks: the second refers back into the first.
            Assert.Equal("1dde04e3c0175ae282a95d8ad8ee363d1d937f8086b8a1a95af8dbf66943a8b5",
                         HashUtility.GetHashFromFile(Path.Combine(target, "Rules", "Scan", "rules.txt")));
            // Cleanup runs only when every assertion passed.
            Directory.Delete(target, true);
        }

        [Fact]
        public void DeCompressCabFile_NotACabinet_FailsWithDecompressionExitCode()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "not a cabinet");
            // Starting from success proves the failed call set the exit code itself.
            AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.success;

            // The system temp folder is a harmless target, because extraction should fail before
            // anything is written.
            Assert.False(_autoUpdate.DeCompressCabFile(file, Path.GetTempPath()));
            Assert.Equal(AutoUpdateConstants.ExitCode.cabdecompressionfailed, AutoUpdateConstants.ExitCodeReturned);
            File.Delete(file);
        }

        [Fact]
        public void DownloadConfigurationFiles_ExtractsBesideTheCabAndDeletesIt()
        {
            // Maps /serviceability/catalog/Policy.cab to nested.cab's bytes.
            _server.ServeCatalogFile("Policy.cab", "nested.cab");

            // Only the relative "Policies/Policy.cab" is given. The test expects the cab to be
            // fetched by its file name from the catalog folder and unpacked under
            // ProgramData/Policies, beside where it was saved.
            Assert.True(_autoUpdate.DownloadConfigurationFiles(Path.Combine("Policies", "Policy.cab"), null, default));

            Assert.True(File.Exists(Path.Combine(ProgramData, "Policies", "readme.txt")));
            Assert.True(File.Exists(Path.Combine(ProgramData, "Policies", "Rules", "Scan", "rules.txt")));
            Assert.False(File.Exists(Path.Combine(ProgramData, "Policies", "Policy.cab")));
        }

        [Fact]
        public void DownloadHashDb_KeepsTheFilesAlreadyThere()
        {
            string hashDb = Path.Combine(ProgramData, "SRE", "HashDB");
            // Seeds an existing file so the test can show the HashDB download doesn't clear the
            // folder.
            Directory.CreateDirectory(hashDb);
            File.WriteAllText(Path.Combine(hashDb, "old.db"), "old");
            _server.ServeCatalogFile("hash.cab", "nested.cab");

            Assert.True(_autoUpdate.DownloadHashDb(AutoUpdateConstants.FtpServerCatalogPath + "/hash.cab", null));

            Assert.True(File.Exists(Path.Combine(hashDb, "old.db")));
            // The download is stored as Index.cab with exactly the served bytes, compared by hash
            // against the source data file.
            Assert.Equal(HashUtility.GetHashFromFile(DownloadServer.DataFile("nested.cab")), HashUtility.GetHashFromFile(Path.Combine(hashDb, "Index.cab")));
        }

        [Fact]
        public void Downloads_WriteTheServedBytesWhereTheirPathsSay()
        {
            // The reference hash that every download in this test must match.
            string served = HashUtility.GetHashFromFile(DownloadServer.DataFile("nested.cab"));
            _server.ServeCatalogFile(AutoUpdateConstants.SupportAssistAddOnCab, "nested.cab");
            _server.ServeCatalogFile("file.cab", "nested.cab");

            // The add-on cab's URL and target folder come from constants. Only the null argument
            // is passed in.
            Assert.True(_autoUpdate.DownloadAddOnCabFile(null));
            Assert.Equal(served, HashUtility.GetHashFromFile(Path.Combine(ProgramData, "Agent", "Downloads", "Notification", "AddOns", AutoUpdateConstants.SupportAssistAddOnCab)));

            Assert.True(_autoUpdate.DownloadFile(AutoUpdateConstants.FtpServerCatalogPath + "/file.cab", Path.Combine("Files", "file.cab"),
                                                 EBaseLocation.SupportAssistProgramDataDirectory, null));
            Assert.Equal(served, HashUtility.GetHashFromFile(Path.Combine(ProgramData, "Files", "file.cab")));

            Assert.True(_autoUpdate.DownloadCatalogFile(AutoUpdateConstants.FtpServerCatalogPath + "/file.cab", EBaseLocation.TemporaryDownloadDirectory,
                                                        AutoUpdateConstants.DownloadCatalogPartialPath, null));
            // The partial path puts the catalog at LocalCatlogDownloadPath under the temporary
            // download directory.
            Assert.Equal(served, HashUtility.GetHashFromFile(AutoUpdateConstants.LocalCatlogDownloadPath));
            // Clears the temporary downloads so later tests don't find this catalog.
            AutoUpdate.DeleteTempFiles();
        }

        [Fact]
        public void Download_NotFound_FailsAsNoNetwork()
        {
            AutoUpdateConstants.IsNoNetworkAvailable = false;
            AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.success;

            // missing.cab was never registered, so the server answers 404.
            Assert.False(_autoUpdate.DownloadFile(AutoUpdateConstants.FtpServerCatalogPath + "/missing.cab", "missing.cab",
                                                  EBaseLocation.SupportAssistProgramDataDirectory, null));

            // The test expects a 404 to be reported both as a cab download failure and as having
            // no network.
            Assert.Equal(AutoUpdateConstants.ExitCode.cabdownloadFailed, AutoUpdateConstants.ExitCodeReturned);
            Assert.True(AutoUpdateConstants.IsNoNetworkAvailable);
        }

        [Fact]
        public void GetFileHash_IsTheSha256OfTheDownloadedApplication()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            // GetFileHash takes no argument. It hashes whatever DownloadApplicationPath names.
            AutoUpdateConstants.DownloadApplicationPath = file;

            // Expected lowercase hex digest of the three bytes written above.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", _autoUpdate.GetFileHash());
            File.Delete(file);
        }

        [Fact]
        public void DeleteTempFiles_RemovesTheTemporaryFolders()
        {
            // Imitates a folder left behind by an earlier run.
            string folder = Path.Combine(DownloadManagerConstant.TemporaryDownloadDirectory, "earlier-run");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "left.cab"), "left");

            AutoUpdate.DeleteTempFiles();

            // Only subfolders are checked, so loose files in the temporary folder don't affect the
            // result.
            Assert.Empty(Directory.GetDirectories(DownloadManagerConstant.TemporaryDownloadDirectory));
        }
    }
}
