/*
 * Performs the three operations AutoUpdate routes through: cab extraction, directory preparation
 * and downloading. Each one catches exceptions, logs them and returns false, recording a matching
 * failure code in the static AutoUpdateConstants.ExitCodeReturned (cabdecompressionfailed,
 * directorycreationfailed or cabdownloadFailed). DownLoad builds a fresh download manager on each
 * call. It turns that manager's completion event into a synchronous result by blocking on an
 * AutoResetEvent until the handler signals it.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using Torritix.SupportAssist.Client.DownloadManager;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.SecurityHelper;
using Torritix.SupportAssist.Client.Utilities;
using Torritix.SupportAssist.Client.Utilities.CabLib;

namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    public class AutoUpdateWrapper : IAutoUpdateWrapper
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(AutoUpdateWrapper));

        /// <summary>
        /// Method to Decompress Cab file
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="decompressFilePath"></param>
        /// <returns>true/false</returns>
        public bool Decompress(string filePath, string decompressFilePath)
        {
            try
            {
                // An exception or a false return from the extractor sets the decompression-failed
                // exit code.
                bool extractionStatus = new CabExtractor(filePath).ExtractCabFilesWithPath(decompressFilePath);
                if (!extractionStatus)
                {
                    AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.cabdecompressionfailed;
                }

                Logger.Info($"{filePath} Is Extraction Successful : {extractionStatus}");
                return extractionStatus;
            }
            catch(Exception ex)
            {
                Logger.Error("Exception Occurred while Decompressing " + ex.Message);
                Logger.Error("Exception Occurred while Decompressing " + ex.StackTrace);
                AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.cabdecompressionfailed;
                return false;

            }
        }

        /// <summary>
        /// Method to CheckandCreateDirectory  
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns>true/false</returns>
        public bool CheckandCreateDirectory(string dirPath, bool deleteFiles = true)
        {
            // Returns true both when the directory was created and when it already existed. With
            // deleteFiles true, an existing directory is first emptied of files, so callers that
            // need to keep its content pass false.
            try
            {
                if (!Directory.Exists(dirPath))
                {
                    DirectoryUtility.CreateDirectory(dirPath);
                }
                else if (deleteFiles)
                {
                    DirectoryUtility.DeleteFilesInDirectory(dirPath);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception Occurred while creating directory " + ex.Message);
                // Any failure, in creation or in deletion, records directorycreationfailed and
                // returns false.
                AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.directorycreationfailed;
                return false;
            }
        }

        /// <summary>
        /// Method to Download Cab File  
        /// </summary>
        /// <param name="url"></param>
        /// <param name="outputFile"></param>
        /// <param name="baseLocation"></param>
        /// <param name="proxy"></param>
        /// <param name="certificateUtility"></param>
        /// <returns></returns>
        public bool DownLoad(string url, EBaseLocation baseLocation, string outputFile, WebProxy proxy,
            ICertificateUtility certificateUtility)
        {
            // A new download manager and its collaborators are built for each call, so the
            // completion handler added below is the manager's only subscriber.
            INetworkConnectionChecker networkCheck = new NetworkConnectionChecker();
            IProjectTypeHelper projectHelper = new SaProjectTypeHelper();
            IHttpClientFactoryExtn client = new LegacyHttpClientFactory();
            IPartialFileManager partialFileManager = new PartialFileManager();
            IDownloadManager DownloadManager = new Client.DownloadManager.DownloadManager(
                                                                                certificateUtility, 
                                                                                client, 
                                                                                networkCheck,
                                                                                partialFileManager,
                                                                                projectHelper);
            try
            {

                bool downloadStatus = false;
                using AutoResetEvent downloadCompletedEvent = new AutoResetEvent(false);
                // Attached before DownLoad is called, so a completion raised during that call is
                // not missed. A non-success status of any kind marks the network as unavailable
                // and records cabdownloadFailed.
                DownloadManager.DownloadCompleted += (object sender, ProgressEventArgs args) =>
                {
                    if (args.Status != EDownloadStatus.Success)
                    {
                        Logger.Error("Download of " + url + " failed due to " + args.Message);
                        AutoUpdateConstants.IsNoNetworkAvailable = true;
                        AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.cabdownloadFailed;
                        downloadStatus = false;
                    }
                    else
                    {
                        downloadStatus = true;
                    }
                    // Signal the AutoResetEvent after download is complete
                    downloadCompletedEvent.Set();

                };

                // WaitOne below has no timeout, so this method returns only after
                // DownloadCompleted has been raised or an exception escapes.
                DownloadManager.DownLoad(url, baseLocation, outputFile, proxy);

                // Wait for the AutoResetEvent to be set
                // This will block the current thread until the AutoResetEvent is signaled
                downloadCompletedEvent.WaitOne();
                // Return the download status
                return downloadStatus;

            }
            catch(Exception ex)
            {
                Logger.Error("Exception Occurred while Decompressing " + ex.Message);
                // An exception while starting or waiting records cabdownloadFailed;
                // IsNoNetworkAvailable is left as it was.
                AutoUpdateConstants.ExitCodeReturned = AutoUpdateConstants.ExitCode.cabdownloadFailed;
                return false;
            }
        }
    }

}
