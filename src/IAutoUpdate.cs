/*
 * Declares the update operations: catalog and cab downloads, cab extraction, the version and rule
 * check that leaves its outcome in AutoUpdateConstants, and hashing the downloaded application.
 */
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.DownloadManager;
using System.Collections.Generic;
using System.Net;


namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    public interface IAutoUpdate
    {
        bool DownloadConfigurationFiles(string localDownloadLocation, Proxy proxy, EProjectType projectType);
        bool DeCompressCabFile(string FilePath, string DecompressFilePath);
        bool CheckAndGetAvailableProduct(string installedVersion, string ProjectType, string PropertyValue);
        bool DownloadCatalogFile(string url, EBaseLocation baseLocation, string OutputFolder, WebProxy proxy);
        /// <summary>
        /// Runs the full catalog download, extraction and product check; true means an eligible
        /// newer product was chosen.
        /// </summary>
        bool CheckForAutoUpdate(string installedVersion, string ProjectType, string PropertyValue, System.Net.WebProxy proxy);
        bool DownloadAddOnCabFile(Proxy proxy);
        string GetFileHash();
        bool DownloadHashDb(string url, WebProxy proxy);
        bool DownloadFeatureElevationCabFiles(List<List<string>> cabFiles, Proxy proxy);
        bool DownloadFile(string url, string outputFile, EBaseLocation baseLocation, Proxy proxy);


    }

}
