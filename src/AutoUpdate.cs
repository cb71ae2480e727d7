/*
 * Decides whether a newer agent build is available and fetches the cab files the agent needs.
 * Every download, extraction and directory step goes through the replaceable AutoUpdateWrapper.
 * CheckForAutoUpdate runs a fixed chain: prepare the temporary folder, refuse a junction, download
 * and extract the catalog cab, then compare the installed version with each catalog product and
 * test that product's WMI-based include and exclude rules. Results travel through static
 * AutoUpdateConstants properties (exit code, chosen product, version string, patch flag), and the
 * wrapper also writes these on failure. The product list is read from the extracted catalog only
 * while its static cache is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.SecurityHelper;
using Torritix.SupportAssist.Client.Utilities;
using Torritix.SupportAssist.Client.Utilities.Contracts;
using Torritix.SupportAssist.Client.DownloadManager;
using Torritix.SupportAssist.Client.Utilities.CabLib;
using System.Net;

namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    public class AutoUpdate : IAutoUpdate
    {
        /// <summary>
        /// ICertificateUtility Instance
        /// </summary>
        private readonly ICertificateUtility _certificateUtility;
        /// <summary>
        /// Read only by CompareVersionsAndCheckIfUpgradeIsRequired, to decide whether a difference
        /// in revision alone counts as an upgrade.
        /// </summary>
        private readonly IRegistryUtility _registryUtility;
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(AutoUpdate));

        /// <summary>
        /// Defaults to the concrete wrapper but can be swapped, since each method here downloads,
        /// extracts and creates directories only through it.
        /// </summary>
        public IAutoUpdateWrapper AutoUpdateWrapper { get; set; } = new AutoUpdateWrapper();

        #region Constructor

        /// <summary>
        /// Neither utility is checked for null. The certificate utility is passed unchanged into
        /// every wrapper download.
        /// </summary>
        public AutoUpdate(ICertificateUtility certificateUtility,IRegistryUtility registryUtility)
        {
            _certificateUtility = certificateUtility;
            _registryUtility = registryUtility;
        }

        #endregion

        /// <summary>
        /// DeCompress SupportAssist Cab File
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="DecompressFilePath"></param>
        /// <returns></returns>
        public bool DeCompressCabFile(string FilePath, string DecompressFilePath)
        {
            // Passes straight to the wrapper, which records the cabdecompressionfailed exit code
            // when extraction returns false or throws.
            return AutoUpdateWrapper.Decompress(FilePath, DecompressFilePath);
        }

        /// <summary>
        /// Download Configurations Files
        /// </summary>
        /// <returns></returns>
        public bool DownloadConfigurationFiles(string localDownloadLocation, Proxy proxy, EProjectType projectType)
        {
            bool status;
            // Local path of the downloaded cab: the common application data folder, a fixed
            // subfolder, then localDownloadLocation. Extraction writes into the directory that
            // holds this file.
            string cabFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                             "torritix\\SupportAssist",
                                             localDownloadLocation);

            Logger.Info("Cab File path is:" + cabFilePath);

            // Only the file name of localDownloadLocation reaches the URL, so a location such as
            // Config\Policy.cab is fetched as Policy.cab under the catalog path.
            string downloadUrl = Path.Combine(AutoUpdateConstants.FtpServerCatalogPath, Path.GetFileName(localDownloadLocation));

            Logger.Info("Download url is:" + downloadUrl);

            try
            {
                var webProxy = ProxyUtility.ConvertProxyToWebProxy(proxy);

                Logger.Info("Downloading configuration files");

                // The && means the cab is extracted only after a successful download. A failed
                // download leaves status false and skips extraction.
                status = AutoUpdateWrapper.DownLoad(downloadUrl,
                                                    EBaseLocation.SupportAssistProgramDataDirectory,
                                                    localDownloadLocation, 
                                                    webProxy,
                                                    _certificateUtility) 
                                                    && DeCompressCabFile(cabFilePath, Path.GetDirectoryName(cabFilePath));


                // Reached after either outcome of the download and extraction, so the cab is
                // removed even on failure. An exception thrown earlier in the try skips this
                // delete.
                FileUtility.DeleteFile(cabFilePath);
               
            }
            catch (Exception ex)
            {
                Logger.Error("Exception Occured while downloading Policy cab file " + ex.Message);
                // Any exception, for example from the proxy conversion, yields false instead of
                // propagating.
                status = false;
            }

            return status;
        }


        /// <summary>
        /// Download Hashdb cab file
        /// </summary>
        /// <param name="url"></param>
        /// <param name="proxy"></param>
        /// <returns></returns>
        public bool DownloadHashDb(string url, WebProxy proxy)
        {
            Logger.Info("Downloading Hash DB files.");

            //file path relative to program data directory
            string outputFolder = Path.Combine("SRE",
                                               AutoUpdateConstants.SREHashCabFolderName,
                                               AutoUpdateConstants.SREHashCabFileName);
            // Creates the parent folder of the target cab (SRE\HashDB) under the program data
            // directory. Because deleteFiles is false, files already there are kept. The return
            // value is ignored, so the download is attempted even if creation failed.
            AutoUpdateWrapper.CheckandCreateDirectory(Path.GetDirectoryName(
                                                        Path.Combine(DownloadManagerConstant.SupportAssistProgramDataDirectory,
                                                                     outputFolder)), false);
            // The output path is relative to the program data base location, matching the folder
            // prepared above.
            return AutoUpdateWrapper.DownLoad(url,
                                              EBaseLocation.SupportAssistProgramDataDirectory,
                                              outputFolder,
                                              proxy,
                                              _certificateUtility);
        }

        /// <summary>
        /// Download Catalog File
        /// </summary>
        /// <returns></returns>
        public bool DownloadCatalogFile(string url, EBaseLocation baseLocation, string OutputFolder, WebProxy proxy)
        {
            // Thin pass-through; CheckForAutoUpdate uses it to fetch the catalog cab into the
            // temporary download location.
            return AutoUpdateWrapper.DownLoad(url, baseLocation, OutputFolder, proxy, _certificateUtility);
        }

        /// <summary>
        /// Check And Get Available Product
        /// </summary>
        /// <returns></returns>
        public bool CheckAndGetAvailableProduct(string installedVersion, string ProjectType, string PropertyValue)
        {
            Logger.Info($"CheckAndGetAvailableProduct | {ProjectType} | {installedVersion}.");
            // Created on every call, but read from only while the static product cache is empty.
            ISupportAssistAgentCatalogFileReader supportAssistAgentCatalogFileReader = new SupportAssistAgentCatalogFileReader();
            try
            {
                // The cache is filled once, and later calls reuse it even with a different
                // ProjectType. If the reader returns null, the cache stays null, the ToList in the
                // internal method throws, and the catch below returns false.
                if (AutoUpdateConstants.productArray == null)
                {
                    AutoUpdateConstants.productArray = supportAssistAgentCatalogFileReader
                                        .GetProductsDetailFromCatalogFile(AutoUpdateConstants.LocalCatlogExtractPath,
                                                                          ProjectType);
                }

                string[] valArray = installedVersion.Split('.');

                // A version needs at least four dot-separated parts. "1.2.3" returns false here
                // without touching the exit code, while "1.2.3.4.5" passes and only its first four
                // parts are used.
                if (valArray== null || valArray.Length < 4)
                    return false;
                return CheckAndGetAvailableProductInternal(installedVersion, PropertyValue, valArray);

            }
            catch (Exception ex)
            {
                // Reached for a missing or malformed catalog, a non-numeric version part, a
                // failing WMI query or an invalid rule pattern. All of these report the general
                // error code.
                AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.error;
                Logger.Error("Exception occurred while Checking for Higher Version " + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Walks products in catalog order and stops at the first one that is newer and whose rules
        /// pass, so with several newer products the catalog order decides. Each older or equal
        /// product resets the exit code and clears the chosen product, so when nothing qualifies
        /// the state reflects the last such product. An empty list returns false and leaves that
        /// state untouched.
        /// </summary>
        private bool CheckAndGetAvailableProductInternal(string installedVersion, string PropertyValue, string[] valArray)
        {
            bool IsProductRequireUpgrade = false;

            var productList = AutoUpdateConstants.productArray.ToList();

            // The installed parts stay strings here; the comparison converts them to integers only
            // where they differ.
            TorritixSoftwareBundleProductVersion installedVersionForProductNameSA = new TorritixSoftwareBundleProductVersion
            {
                MajorVersion = valArray[0],
                MinorVersion = valArray[1],
                BuildNumber = valArray[2],
                Revision = valArray[3]
            };
            foreach (SoftwareBundleProduct product in productList)
            {
                SoftwareBundleProductVersion catalogVersion = product.Version;

                TorritixSoftwareBundleProductVersion sabundleproductversion = new TorritixSoftwareBundleProductVersion
                {
                    MajorVersion = catalogVersion.MajorVersion,
                    MinorVersion = catalogVersion.MinorVersion,
                    BuildNumber = catalogVersion.BuildNumber,
                    Revision = catalogVersion.Revision,
                };


                // Only versions strictly above the installed one enter this branch; an equal
                // version falls to the else branch.
                if (CompareVersionsAndCheckIfUpgradeIsRequired(installedVersionForProductNameSA, sabundleproductversion))
                {
                    // Set for every newer product, even one whose rules then reject it, so the flag
                    // reflects the last product checked.
                    AutoUpdateConstants.IsMspBeingDownloaded = product.DownloadPathURL.Contains(".msp");
                    // A product with no DependsOn rules is taken at once.
                    IsProductRequireUpgrade = product.DependsOn == null ||
                                              CheckCanProductBeInstalled(product.DependsOn.ToList(),
                                                                         PropertyValue);
                }
                else
                {
                    IsProductRequireUpgrade = false;
                    if (installedVersion == "0.0.0.0")
                    {
                        AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.platform;
                    }
                    else
                    {
                        AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.SupportAssistAgentHigherVersionNotAvailable;
                    }
                    AutoUpdateConstants.ProductToBeInstalled = null;
                }
                if (IsProductRequireUpgrade)
                {
                    Logger.Info("Product that will be installed is "
                                + product.DownloadPathURL);
                    AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.success;
                    AutoUpdateConstants.ProductToBeInstalled = product;
                    AutoUpdateConstants.SupportAssistVersion = string.Join(".", product.Version.MajorVersion, product.Version.MinorVersion, product.Version.BuildNumber, product.Version.Revision);
                    break;
                }
            }
            Logger.Info($"Product Installation/Upgrade Available : {IsProductRequireUpgrade}");
            return IsProductRequireUpgrade;
        }



        /// <summary>
        /// check and return if product can be installed or not based on include and exclude conditions
        /// </summary>
        /// <param name="categoriesList"></param>
        /// <returns></returns>
        private static bool CheckCanProductBeInstalled(List<SoftwareBundleProductCategoriesCategory[]> categoriesList,
                                                       string PropertyValue)
        {
            // Each array in DependsOn is one rule group. The product is accepted as soon as one
            // group passes; otherwise the last group's result decides. An empty list keeps the
            // starting values, false and true, and so returns true.
            bool isExclusionCategoriesSatisfied = false;
            bool isInclusionCategoriesSatisfied = true;

            foreach (SoftwareBundleProductCategoriesCategory[] cat in categoriesList)
            {
                FindCategoryList(cat.ToList(),
                                 out isExclusionCategoriesSatisfied,
                                 out isInclusionCategoriesSatisfied,
                                 PropertyValue);

                if(!isExclusionCategoriesSatisfied & isInclusionCategoriesSatisfied)
                {
                    Logger.Info("Inclusion and Exclusion conditions satisfied");
                    break;
                }
            }
            Logger.Info($"Inclusion conditions satisfied: {isInclusionCategoriesSatisfied} and Exclusion conditions satisfied: {isExclusionCategoriesSatisfied}");
            // A group passes only when no exclude pattern matched and the include test held.
            return !isExclusionCategoriesSatisfied && isInclusionCategoriesSatisfied;
        }

        /// <summary>
        /// To find if including or excluding category conditions satisfied for catategories
        /// </summary>
        /// <param name="categoryList">catalog category list</param>
        /// <param name="isExclusionCategoriesSatisfied">Is exclusion category conditions satified or not</param>
        private static void FindCategoryList(List<SoftwareBundleProductCategoriesCategory> categoryList,
                                             out bool isExclusionCategoriesSatisfied,
                                             out bool isInclusionCategoriesSatisfied,
                                             string PropertyValue)
        {
            // Every category in a group must pass, and an empty group passes. The test sits at the
            // top of the loop, so it sees the previous category's result. After a failing category
            // that is followed by another, the chosen product is cleared and the rest are skipped.
            isExclusionCategoriesSatisfied = false;
            isInclusionCategoriesSatisfied = true;

            foreach (SoftwareBundleProductCategoriesCategory category in categoryList)
            {
                if (isExclusionCategoriesSatisfied || !isInclusionCategoriesSatisfied)
                {
                    AutoUpdateConstants.ProductToBeInstalled = null;
                    break;
                }
                CreateQuery(category, PropertyValue, out isExclusionCategoriesSatisfied, out isInclusionCategoriesSatisfied);
            }
        }

        /// <summary>
        /// create query string for PropertyValue from ManagementObjectSearcher if needed
        /// </summary>
        /// <param name="category"></param>
        /// <param name="isExclusionCategoriesSatisfied">Is exclusion category conditions satified or not</param>
        /// <param name="isInclusionCategoriesSatisfied">Is inclusion category conditions satified or not</param>
        private static void CreateQuery(SoftwareBundleProductCategoriesCategory category,
                                        string PropertyValue,
                                        out bool isExclusionCategoriesSatisfied,
                                        out bool isInclusionCategoriesSatisfied)
        {
            // Builds a WQL query such as "Select Caption from Win32_OperatingSystem", appending "
            // where " and the clause only when the category has one.
            string Property = category.Property;
            var Class = category.Class;
            var Where = category.Where;
            string value = "";
            StringBuilder Query = new StringBuilder("Select ");
            Query.Append(Property);
            Query.Append(" from ");
            Query.Append(Class);

            if (!string.IsNullOrEmpty(Where))
            {
                Query.Append(" where ");
                Query.Append(Where);
            }

            // A Win32_Product Version query whose where clause contains the literal below (in any
            // case) is not run. The caller's PropertyValue is used as the value instead.
            if (Class.ToString() == "Win32_Product" && Property.Equals("Version", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(Where) && Where.ToLowerInvariant().Contains("supportassist"))
            {
                value = PropertyValue;
            }
            else
            {
                using ManagementObjectSearcher searcher = new ManagementObjectSearcher(Query.ToString());
                using ManagementObjectCollection wmiObjects = searcher.Get();
                // With several results, the last object's value wins; with none, value stays
                // empty.
                foreach (ManagementBaseObject wmiObject in wmiObjects)
                {
                    value = Convert.ToString(wmiObject[Property]);
                }

            }

            // Null or whitespace becomes empty, so the patterns below are matched against an empty
            // string.
            if (string.IsNullOrWhiteSpace(value))
                value = "";
            
            // Exclusion is evaluated first and its result is passed in, so an excluded category
            // leaves the include flag at true. The category still fails through the exclude flag.
            AreExcludeConditionsSatisfied(category, value, out isExclusionCategoriesSatisfied);
            AreIncludeConditionsSatisfied(category, value, out isInclusionCategoriesSatisfied, isExclusionCategoriesSatisfied);
        }

        /// <summary>
        ///  To evaluate if include conditions satisfied
        /// </summary>
        /// <param name="category"></param>
        /// <param name="isInclusionCategoriesSatisfied"></param>
        /// <param name="isExclusionCategoriesSatisfied"></param>
        private static void AreIncludeConditionsSatisfied(SoftwareBundleProductCategoriesCategory category,
                                                          string value,
                                                          out bool isInclusionCategoriesSatisfied,
                                                          bool isExclusionCategoriesSatisfied)
        {
            // A category with no include patterns, or one already excluded, counts as satisfied.
            isInclusionCategoriesSatisfied = true;
            if (isExclusionCategoriesSatisfied || category.Include == null || category.Include.Length == 0)
                return;

            List<string> includeRegexList = category.Include.ToList();
            if (includeRegexList == null || includeRegexList.Count == 0)
                return;

            // Once patterns exist, at least one non-empty pattern must match, so a list holding
            // only empty patterns fails. For example, pattern ^10\. matches value 10.0.19045. An
            // invalid pattern makes the Regex constructor throw, which ends the whole check
            // through the catch in CheckAndGetAvailableProduct.
            isInclusionCategoriesSatisfied = false;
            foreach (var exp in includeRegexList)
            {
                // Matched without case, culture-invariant. Empty patterns are skipped.
                if (!String.IsNullOrEmpty(exp) && new Regex(exp, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).IsMatch(value))
                {
                    isInclusionCategoriesSatisfied = true;
                    return;
                }
            }
        }

        /// <summary>
        /// to evaluate if excluded conditions satisfied
        /// </summary>
        /// <param name="category"></param>
        /// <param name="isExclusionCategoriesSatisfied"></param>
        private static void AreExcludeConditionsSatisfied(SoftwareBundleProductCategoriesCategory category,
                                                          string value,
                                                          out bool isExclusionCategoriesSatisfied)
        {
            // Any single non-empty pattern that matches excludes the category, and no patterns
            // means nothing is excluded. For example, pattern ^6\. matches value 6.1.7601, so the
            // category fails.
            isExclusionCategoriesSatisfied = false;
            if (category.Exclude == null || category.Exclude.Length == 0)
                return;

            List<string> excludeRegexList = category.Exclude.ToList();
            if (excludeRegexList == null || excludeRegexList.Count == 0)
                return;

            foreach (var exp in excludeRegexList)
            {
                if (!String.IsNullOrEmpty(exp) && new Regex(exp, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).IsMatch(value))
                {
                    isExclusionCategoriesSatisfied = true;
                    return;
                }
            }
        }



        /// <summary>
        /// To Check for any Auto Update for SupportAssist
        /// </summary>
        /// <returns></returns>
        public bool CheckForAutoUpdate(string installedVersion, string ProjectType, 
                                       string PropertyValue, System.Net.WebProxy proxy)
        {
            try
            {
                Logger.Info("Checking for any SA upgrade..");
                // Creates the temporary download folder or, if it already exists, deletes the
                // files in it before the catalog is fetched.
                bool isFileFolderCreated = AutoUpdateWrapper.CheckandCreateDirectory(DownloadManagerConstant.TemporaryDownloadPath);

                // A temporary folder that is a junction stops the check with the general error
                // code; otherwise the current exit code is kept.
                bool IsJunctionDirectory = DirectoryUtility.IsJunctionDirectry(DownloadManagerConstant.TemporaryDownloadPath);
                
                AutoUpdateConstants.ExitCodeReturned = IsJunctionDirectory ?
                                                       AutoUpdateConstants.ExitCode.error :
                                                       AutoUpdateConstants.ExitCodeReturned;

                // Each step runs only if everything before it succeeded. The directory result was
                // computed above, before the junction test.
                return !IsJunctionDirectory &&
                       isFileFolderCreated &&
                       DownloadCatalogFile(AutoUpdateConstants.FtpServerDownloadPath, EBaseLocation.TemporaryDownloadDirectory,
                                           AutoUpdateConstants.DownloadCatalogPartialPath, proxy) &&
                       DeCompressCabFile(AutoUpdateConstants.LocalCatlogDownloadPath, DownloadManagerConstant.TemporaryDownloadPath) &&
                       CheckAndGetAvailableProduct(installedVersion, ProjectType, PropertyValue);
            }
            catch (Exception ex)
            {
                Logger.Error("Exception Occured while  Checking for AutoUpdate : " + ex.Message);
                return false;
            }
            finally
            {
                // Runs on success, failure and exception alike. By then, a successful check has
                // already read the catalog into the static cache.
                DeleteTempFiles();
            }

        }

        /// <summary>
        /// Checks if version of SA build that is present in the catalog is higher than the version of SA build
        /// that is currently installed in the customer machine
        /// </summary>
        /// <returns> True if upgrade is required. Else false </returns>
        public bool CompareVersionsAndCheckIfUpgradeIsRequired(TorritixSoftwareBundleProductVersion installedVersion,
                                                               TorritixSoftwareBundleProductVersion catalogVersion)
        {
            if (!string.Equals(catalogVersion.MajorVersion, installedVersion.MajorVersion))
            {
                return Convert.ToInt32(catalogVersion.MajorVersion) > Convert.ToInt32(installedVersion.MajorVersion);
            }
            if (!string.Equals(catalogVersion.MinorVersion, installedVersion.MinorVersion))
            {
                return Convert.ToInt32(catalogVersion.MinorVersion) > Convert.ToInt32(installedVersion.MinorVersion);
            }
            if (!string.Equals(catalogVersion.BuildNumber, installedVersion.BuildNumber))
            {
                return Convert.ToInt32(catalogVersion.BuildNumber) > Convert.ToInt32(installedVersion.BuildNumber);
            }
            // Revision is compared only when the AllowRevisionUpgrade registry value is true.
            // Otherwise, equal major, minor and build mean no upgrade.
            if (_registryUtility.GetPropertyValue(ERegistryKey.AllowRevisionUpgrade.ToString())
                                                              .GetBoolValueFromString())
            {
                // For example, with the registry value set, catalog revision 7 against installed
                // revision 5 returns true.
                return Convert.ToInt32(catalogVersion.Revision) > Convert.ToInt32(installedVersion.Revision);
            }
            return false;
        }

        /// <summary>
        /// To Download AddOn Cab
        /// </summary>
        public bool DownloadAddOnCabFile(Proxy proxy)
        {      
            // Saved under Agent\Downloads\Notification\AddOns in the program data location. Unlike
            // the configuration download, this cab is not extracted here.
            return AutoUpdateWrapper.DownLoad(AutoUpdateConstants.FtpServerAddOnCabDownloadPath, EBaseLocation.SupportAssistProgramDataDirectory
                                            , Path.Combine("Agent", "Downloads", "Notification", "AddOns", AutoUpdateConstants.SupportAssistAddOnCab),
                                             ProxyUtility.ConvertProxyToWebProxy(proxy), _certificateUtility);
        }

        /// <summary>
        /// Compute the file hash for the downloaded application file
        /// <returns></returns>
        /// </summary>
        public string GetFileHash()
        {
            // The path comes from the static DownloadApplicationPath, which starts null. The hash
            // is requested whether or not the logged existence check is true.
            Logger.Info($"Validating File Hash for file : {AutoUpdateConstants.DownloadApplicationPath} | File Exists : {File.Exists(AutoUpdateConstants.DownloadApplicationPath)}");
            return HashUtility.GetHashFromFile(AutoUpdateConstants.DownloadApplicationPath);
        }

        /// <summary>
        /// Download cab files for feature elevation.         
        /// </summary>
        /// <param name="cabFiles">List of cab files to be downloaded.</param>
        /// <param name="proxy">Customer configured proxy</param>
        /// <returns></returns>
        public bool DownloadFeatureElevationCabFiles(List<List<string>> cabFiles, Proxy proxy)
        {
            try
            {
                // Starts false, so an empty list, or one with no recognised names, returns false.
                bool isDownloaded = false;
                WebProxy webProxy = ProxyUtility.ConvertProxyToWebProxy(proxy);
                string downloadLocation = Path.Combine(DownloadManagerConstant.SupportAssistProgramDataDirectory,
                                       "Downloads",
                                       "Config");
                Logger.Info("Local download path for feature elevation : "+ downloadLocation);

                // Only the first entry of each inner list is read. Each recognised cab is
                // downloaded and extracted in turn, an unrecognised name is skipped, and false is
                // returned when one fails or none is recognised.
                foreach(var cabFile in cabFiles)
                {
                    string downloadURL;
                    // Names are compared exactly, including case, against the two catalog file
                    // names.
                    if(cabFile[0] == AutoUpdateConstants.SupportAssistAgentCatalogFile)
                    {
                        downloadURL = AutoUpdateConstants.FtpServerDownloadPath;
                    }
                    else if(cabFile[0] == AutoUpdateConstants.SupportAssistDriverModelCatalogFile)
                    {
                        downloadURL = AutoUpdateConstants.FtpServerCabDownloadPath;
                    }
                    else
                    {
                        continue;
                    }

                    Logger.Info("Download url for feature elevation : " + downloadURL);

                    // Extraction is attempted only after a successful download and writes into the
                    // parent of the download location.
                    isDownloaded = AutoUpdateWrapper.DownLoad(downloadURL,
                                                       EBaseLocation.SupportAssistProgramDataDirectory,
                                                       downloadLocation,
                                                       webProxy,
                                                       _certificateUtility) &&
                                                       DeCompressCabFile(downloadLocation, Path.GetDirectoryName(downloadLocation));
                    if (!isDownloaded)
                    {
                        // Stops at the first failure; cabs already extracted are left in place.
                        return false;
                    }
                }

                return isDownloaded;

            }
            catch (Exception ex)
            {
                Logger.Error("Exception Occured while downloading cab file for feature elevation : " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Delete downloaded temp files
        /// </summary>
        public static void DeleteTempFiles()
        {
            // Every subdirectory of the parent of the temporary download path is deleted, not only
            // the temporary folder. Files lying directly in that parent are kept.
            Logger.Info("Deleting Downloaded files");
            DirectoryInfo directory = Directory.GetParent(DownloadManagerConstant.TemporaryDownloadPath);
            foreach (DirectoryInfo subDir in directory?.GetDirectories())
            {
                DirectoryUtility.DeleteDirectory(subDir.FullName);
            }
        }

        /// <summary>
        /// To Download a file
        /// </summary>
        public bool DownloadFile(string url, string outputFile, EBaseLocation baseLocation, Proxy proxy)
        {
            // This method takes outputFile before baseLocation, while the wrapper takes them the
            // other way round.
            var webProxy = ProxyUtility.ConvertProxyToWebProxy(proxy);
            return AutoUpdateWrapper.DownLoad(url, baseLocation, outputFile, webProxy, _certificateUtility);
        }
    }
}
