using System;
using System.IO;

namespace Torritix.SupportAssist.Client.DownloadManager
{
    /// <summary>
    /// The folders downloads land in.
    /// </summary>
    public static class DownloadManagerConstant
    {
        /// <summary>
        /// Built as AutoUpdate.DownloadConfigurationFiles builds its cab path, so both meet.
        /// </summary>
        public static string SupportAssistProgramDataDirectory { get; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "torritix\\SupportAssist");

        /// <summary>
        /// The library's own folder under the system temp folder; every run downloads into a
        /// subfolder of it.
        /// </summary>
        public static string TemporaryDownloadDirectory { get; } = Path.Combine(Path.GetTempPath(), "SupportAssistAutoUpdate");

        /// <summary>
        /// One GUID a process.
        /// </summary>
        public static string RandomGuidString { get; } = Guid.NewGuid().ToString();

        public static string TemporaryDownloadPath { get; } = Path.Combine(TemporaryDownloadDirectory, RandomGuidString);
    }
}
