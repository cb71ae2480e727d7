using Torritix.SupportAssist.Client.DownloadManager;
using System;
using System.IO;

namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    /// <summary>
    /// Shared process-wide state. The update flow writes results and exit codes here, so concurrent
    /// checks would overwrite each other.
    /// </summary>
    public static class AutoUpdateConstants
    {
        /// <summary>
        /// Name of the configuration file
        /// </summary>
        public static string ConfigurationFileName { get; set; } = @"SupportAssistAgentConfiguration.xml";
        public static string SupportAssistAgentCatalogFile { get; } = @"SUPPORTASSISTAGENTCATALOG.CAB";
        public static string SupportAssistDriverModelCatalogFile { get; } = @"SupportAssistDriverModel.cab";
        /// <summary>
        /// The environment variable AUTOUPDATE_FTP_SERVER_PATH, when set, points the downloads at
        /// another server.
        /// </summary>
        public static string FtpServerPath { get; } = Environment.GetEnvironmentVariable("AUTOUPDATE_FTP_SERVER_PATH") ?? "https://downloads.example/";
        /// <summary>
        /// Path.Combine builds the URLs with the OS path separator, so on Windows the segments are
        /// joined with backslashes.
        /// </summary>
        public static string FtpServerCatalogPath { get; } = Path.Combine(FtpServerPath, "serviceability", "catalog");
        public static string FtpServerDownloadPath { get => Path.Combine(FtpServerCatalogPath, SupportAssistAgentCatalogFile); }
        public static string FtpServerCabDownloadPath { get => Path.Combine(FtpServerCatalogPath, SupportAssistDriverModelCatalogFile); }
        public static string LocalCatlogDownloadPath { get => Path.Combine(DownloadManagerConstant.TemporaryDownloadPath, SupportAssistAgentCatalogFile); }
        /// <summary>
        /// Resolved against the temporary download directory base. The cab therefore sits under a
        /// random folder, while LocalCatlogDownloadPath points at the root of
        /// TemporaryDownloadPath; the two must resolve to the same file for extraction to find it.
        /// </summary>
        public static string DownloadCatalogPartialPath { get => Path.Combine(DownloadManagerConstant.RandomGuidString, SupportAssistAgentCatalogFile); }

        public static string LocalCatlogExtractPath { get; set; } = Path.Combine(DownloadManagerConstant.TemporaryDownloadPath, @"SupportAssistAgentCatalog.xml");
        public static SoftwareBundleProduct ProductToBeInstalled { get; set; } = null;
        /// <summary>
        /// Cached catalog products. Reset this to null to force the catalog to be read again.
        /// </summary>
        public static SoftwareBundleProduct[] productArray { get; set; } = null;
        public static bool IsMspBeingDownloaded { get; set; } = false;
        public static string SupportAssistVersion { get; set; } = string.Empty;
        /// <summary>
        /// Starts as error, so a flow that never records a result reports failure.
        /// </summary>
        public static ExitCode ExitCodeReturned { get; set; } = ExitCode.error;

        public static int InstallErrorCode { get; set; } = 0;
        public static string DownloadApplicationPath { get; set; } = null;

        public static bool IsNoNetworkAvailable { get; set; } = false;

        public const string SREHashCabFolderName = "HashDB";
        public const string SREHashCabFileName = "Index.cab";
        public const string DeploymentPackageManagerCabFileName = "DeploymentPackageManagerCatalog.cab";
        public static string DeploymentPackageManagerCabDownloadPath { get => Path.Combine(FtpServerCatalogPath, DeploymentPackageManagerCabFileName); }
        public const string SupportAssistAddOnCab = "SupportAssistAddOn_V4.cab";
        public static string FtpServerAddOnCabDownloadPath { get => Path.Combine(FtpServerCatalogPath, SupportAssistAddOnCab); }

        public const string SupportAssistRemediationCab = "SupportAssistRemediation.cab";
        public static string FtpServerRemediationCabDownloadPath { get => Path.Combine(FtpServerCatalogPath, SupportAssistRemediationCab); }
        /// <summary>
        /// Values returned to callers as process exit codes. The numbers must stay stable.
        /// </summary>
        public enum ExitCode
        {
            success = 0,
            commercial = 1,  //Commercial feature not available
            framework = 2,  //Dotnet framework not present
            space = 3,  //not enough space in c drive to download cab
            platform = 4,  // Platform not supported
            os = 5,  // Os not supported
            error = 6,  //General error while installing/error.txt 
            cancel = 7,  //User cancelled SA install 
            SupportAssistAgentHigherVersionNotAvailable = 8, //catalog only have older version of SA
            instanceRunning = 9,  // Another instance/scan running
            privacySettingsNotAccepted = 10, //Privacy EULA not accepted
            frameworkRestart = 11, //Restart machine to install framework
            nonetworkavailable = 12, //Download Cab and Msi when there is no internet connectivity
            cabdownloadFailed = 13, //SA catalog.cab/htmtl/cab download failed
            cabvalidationfailed = 14, //SA catalog.cab failed
            msidownloadfailed = 15, //SA Msi download failed
            msivalidationfailed = 16, //Error in reading msi file Signature 
            msihashvalidationfailed = 17, // Sa Msi failed during hash validation
            msiinstallationfailed = 18, // SA installation failed as some exception has been occurred
            mspinstallationfailed = 19, //SA update failed due to some exception while applying MSP patch using InstallerHelper
            frameworkdownloadfailed = 20,  //Error in downloading dot net framework
            frameworkinstallationfailed = 21, //SA update failed as .net framework installation/detection failed
            directorycreationfailed = 22,  // IO Exception while creating sa temporary directory
            cabdecompressionfailed = 23, //SA cab decompression failed

            uibusy = 24,  //Some UI is currently opened.Cancel the download and run the update from the UI itself.
            adminaccessnotgranted = 25, //uac issue
            mspdownloadfailed = 26, //SA patch download failed
            mspvalidationfailed = 27, //SA patch validation failed
            msphashvalidationfailed = 28, //SA patch validation failed 
            frameworkvalidationfailed = 29,  //Error in validating dot net framework
            promanage = 30,  //Managed by PROSupport One program
        }
    }
}
