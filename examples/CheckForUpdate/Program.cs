using System;
using Torritix.SupportAssist.Client.AutoUpdateUtilities;
using Torritix.SupportAssist.Client.Utilities.Contracts;

namespace CheckForUpdate
{
    /// <summary>
    /// Plays the library's caller: checks the catalog for a build newer than the installed one.
    /// Usage: CheckForUpdate installedVersion projectType [propertyValue]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: CheckForUpdate installedVersion projectType [propertyValue]");
                return 2;
            }

            AutoUpdate autoUpdate = new AutoUpdate(null, new EnvironmentRegistryUtility());
            bool result = autoUpdate.CheckForAutoUpdate(args[0], args[1], args.Length > 2 ? args[2] : "", null);

            Console.WriteLine($"Result: {result}");
            Console.WriteLine($"ExitCodeReturned: {AutoUpdateConstants.ExitCodeReturned}");
            Console.WriteLine($"SupportAssistVersion: {AutoUpdateConstants.SupportAssistVersion}");
            Console.WriteLine($"DownloadPathURL: {AutoUpdateConstants.ProductToBeInstalled?.DownloadPathURL}");
            return result ? 0 : 1;
        }
    }

    /// <summary>
    /// Reads each named setting (AllowRevisionUpgrade) from the environment variable of that name.
    /// </summary>
    internal class EnvironmentRegistryUtility : IRegistryUtility
    {
        public string GetPropertyValue(string name)
        {
            return Environment.GetEnvironmentVariable(name);
        }
    }
}
