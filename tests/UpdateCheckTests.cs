/*
 * Checks how AutoUpdate picks an update from the product catalog: fetching the catalog cab from
 * the shared server, comparing four-part versions, splitting consumer from commercial products,
 * honoring AllowRevisionUpgrade, and applying category rules matched against WMI data. WMI answers
 * come from an XML file named by WMI_INSTANCES_FILE, written in the constructor. Most tests skip
 * the download: UseCatalog writes catalog XML straight to LocalCatlogExtractPath and resets the
 * cached productArray so the next check parses it again. Choose folds each check into one string
 * so expected outcomes read as version numbers or exit code names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torritix.SupportAssist.Client.AutoUpdateUtilities;
using Torritix.SupportAssist.Client.DownloadManager;
using Xunit;

namespace AutoUpdateUtilities.Tests
{
    [Collection("AutoUpdate")]
    public class UpdateCheckTests
    {
        private readonly DownloadServer _server;
        private readonly TestRegistry _registry = new TestRegistry();
        private readonly AutoUpdate _autoUpdate;

        public UpdateCheckTests(DownloadServer server)
        {
            _server = server;
            _autoUpdate = new AutoUpdate(null, _registry);
            string instances = Path.Combine(Path.GetTempPath(), "wmi-instances.xml");
            // Fake WMI data: the OS caption is "Windows 11 Pro" and the installed product reports
            // version 3.0.0.0. The category rules below are matched against these values.
            File.WriteAllText(instances, "<Instances><Win32_OperatingSystem Caption=\"Windows 11 Pro\" />"
                                         + "<Win32_Product Name=\"Torritix SupportAssist\" Version=\"3.0.0.0\" /></Instances>");
            // Written again for each test instance, because xUnit constructs the class once per
            // test.
            Environment.SetEnvironmentVariable("WMI_INSTANCES_FILE", instances);
        }

        private static string Product(string version, string dependsOn = null)
        {
            string[] v = version.Split('.');
            return $"<Product DownloadPathURL=\"http://127.0.0.1/{version}.msi\"><Version MajorVersion=\"{v[0]}\" MinorVersion=\"{v[1]}\" "
                   + $"BuildNumber=\"{v[2]}\" Revision=\"{v[3]}\" />{(dependsOn == null ? "" : "<DependsOn>" + dependsOn + "</DependsOn>")}</Product>";
        }

        private static string Categories(string wmiClass, string property, string where, string include, string exclude = null)
        {
            // Builds one Categories group with one Category. An Include or Exclude regex that is
            // null leaves that element out, and where fills the Category's Where attribute.
            return $"<Categories><Category Class=\"{wmiClass}\" Property=\"{property}\" Where=\"{where}\">"
                   + (include == null ? "" : $"<Include><Regex>{include}</Regex></Include>")
                   + (exclude == null ? "" : $"<Exclude><Regex>{exclude}</Regex></Exclude>")
                   + "</Category></Categories>";
        }

        private static void UseCatalog(string consumerProducts, string commercialProducts = "")
        {
            // Without this reset, the products parsed from an earlier catalog would be used again.
            AutoUpdateConstants.productArray = null;
            // The extract folder may not exist yet on a clean run.
            Directory.CreateDirectory(Path.GetDirectoryName(AutoUpdateConstants.LocalCatlogExtractPath));
            File.WriteAllText(AutoUpdateConstants.LocalCatlogExtractPath,
                              $"<TorritixSoftware><Bundle><ConsumerProducts>{consumerProducts}</ConsumerProducts>"
                              + $"<CommercialProducts>{commercialProducts}</CommercialProducts></Bundle></TorritixSoftware>");
        }

        private string Choose(string installedVersion, string projectType = "consumer", string propertyValue = "")
        {
            return _autoUpdate.CheckAndGetAvailableProduct(installedVersion, projectType, propertyValue)
                   ? AutoUpdateConstants.SupportAssistVersion
                   : AutoUpdateConstants.ExitCodeReturned.ToString();
        }

        [Fact]
        public void CheckForAutoUpdate_ServedCatalog_ChoosesTheNewerProduct()
        {
            // Serves the real agent catalog cabinet, so the whole download, extract and parse path
            // runs.
            _server.ServeCatalogFile(AutoUpdateConstants.SupportAssistAgentCatalogFile, "SUPPORTASSISTAGENTCATALOG.CAB");
            AutoUpdateConstants.productArray = null;
            // Starting from error proves the call itself recorded success.
            AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.error;

            Assert.True(_autoUpdate.CheckForAutoUpdate("5.0.0.0", "consumer", "", null));

            // The catalog's consumer product has no rules.
            Assert.Equal(AutoUpdateConstants.ExitCode.success, AutoUpdateConstants.ExitCodeReturned);
            Assert.Equal("5.1.0.7", AutoUpdateConstants.SupportAssistVersion);
            Assert.Equal("http://127.0.0.1:8000/SupportAssistAgent-5.1.0.7.msp", AutoUpdateConstants.ProductToBeInstalled.DownloadPathURL);
            Assert.True(AutoUpdateConstants.IsMspBeingDownloaded);
            // The temporary download folder is expected to be gone once the check finishes.
            Assert.False(Directory.Exists(DownloadManagerConstant.TemporaryDownloadPath));
        }

        [Fact]
        public void CheckForAutoUpdate_NoCatalogServed_Fails()
        {
            // Unregistering the catalog makes the server return 404, so the check fails as a
            // download failure.
            _server.ServeCatalogFile(AutoUpdateConstants.SupportAssistAgentCatalogFile, null);
            AutoUpdateConstants.productArray = null;

            Assert.False(_autoUpdate.CheckForAutoUpdate("5.0.0.0", "consumer", "", null));
            Assert.Equal(AutoUpdateConstants.ExitCode.cabdownloadFailed, AutoUpdateConstants.ExitCodeReturned);
        }

        [Fact]
        public void CheckAndGetAvailableProduct_VersionsAndProjectType()
        {
            UseCatalog(Product("5.1.0.7"), Product("6.0.0.0"));
            Assert.Equal("5.1.0.7", Choose("5.0.9.9"));
            // A two-part installed version is rejected. Only the false result is checked, not the
            // exit code.
            Assert.False(_autoUpdate.CheckAndGetAvailableProduct("5.0", "consumer", ""));
            // The product list is cached: read the catalog again for another project type.
            UseCatalog(Product("5.1.0.7"), Product("6.0.0.0"));
            Assert.Equal("6.0.0.0", Choose("5.0.9.9", "commercial"));

            // Only the revision differs: upgraded only when AllowRevisionUpgrade is true.
            UseCatalog(Product("5.1.0.7"));
            _registry.AllowRevisionUpgrade = "True";
            Assert.Equal("5.1.0.7", Choose("5.1.0.6"));
            _registry.AllowRevisionUpgrade = "false";
            Assert.Equal("SupportAssistAgentHigherVersionNotAvailable", Choose("5.1.0.6"));

            // An equal all-zero version fails with the exit code named "platform", not with
            // HigherVersionNotAvailable.
            UseCatalog(Product("0.0.0.0"));
            Assert.Equal("platform", Choose("0.0.0.0"));
        }

        [Fact]
        public void CheckAndGetAvailableProduct_AppliesTheCatalogRules()
        {
            // Excluded by the WMI caption, then included without case and with an upper-case escape.
            UseCatalog(Product("7.0.0.0", Categories("Win32_OperatingSystem", "Caption", "", null, "pro$"))
                       + Product("6.0.0.0", Categories("Win32_OperatingSystem", "Caption", "", @"^WINDOWS \d+ \D+$")));
            Assert.Equal("6.0.0.0", Choose("5.0.0.0"));

            // The first group fails, the second passes.
            UseCatalog(Product("6.1.0.0", Categories("Win32_OperatingSystem", "Caption", "", "Linux")
                                          + Categories("Win32_OperatingSystem", "Caption", "", "Windows")));
            Assert.Equal("6.1.0.0", Choose("5.0.0.0"));

            // The installed agent's version comes from PropertyValue (WMI says 3.0.0.0).
            UseCatalog(Product("6.2.0.0", Categories("Win32_Product", "Version", "Name like '%SupportAssist%'", @"^4\.")));
            Assert.Equal("6.2.0.0", Choose("5.0.0.0", propertyValue: "4.5.0.0"));
            Assert.Equal("SupportAssistAgentHigherVersionNotAvailable", Choose("6.2.0.0", propertyValue: "4.5.0.0"));
        }

        [Fact]
        public void DownloadFeatureElevationCabFiles_ExtractsEachListedCabIntoTheDownloadsFolder()
        {
            _server.ServeCatalogFile(AutoUpdateConstants.SupportAssistAgentCatalogFile, "SUPPORTASSISTAGENTCATALOG.CAB");
            // The driver-model catalog is served with nested.cab's content, so its extracted
            // readme.txt shows it was processed.
            _server.ServeCatalogFile(AutoUpdateConstants.SupportAssistDriverModelCatalogFile, "nested.cab");
            string downloads = Path.Combine(DownloadManagerConstant.SupportAssistProgramDataDirectory, "Downloads");
            // Removing the folder first ensures the checks below only see files from this call.
            if (Directory.Exists(downloads))
                Directory.Delete(downloads, true);

            // Each inner list names one cab, which is downloaded from the catalog folder and
            // unpacked into Downloads.
            Assert.True(_autoUpdate.DownloadFeatureElevationCabFiles(new List<List<string>>
            {
                new List<string> { "SUPPORTASSISTAGENTCATALOG.CAB" },
                new List<string> { "SupportAssistDriverModel.cab" }
            }, null));

            // The XML comes from the agent catalog cab, and readme.txt comes from the cab served
            // as the driver-model catalog.
            Assert.True(File.Exists(Path.Combine(downloads, "SupportAssistAgentCatalog.xml")));
            Assert.True(File.Exists(Path.Combine(downloads, "readme.txt")));
        }
    }
}
