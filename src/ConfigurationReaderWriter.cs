using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Torritix.SupportAssist.Client.Utilities;

namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    /// <summary>
    /// Reads the agent's XML configuration file under a named mutex shared across processes.
    /// </summary>
    public class ConfigurationReaderWriter : IConfigurationReaderWriter
    {
        #region Private

        private const int MutexWaitTimeSpan = 3;
        private const string Lock = @"Torritix_SupportAssistAgent_ConfigurationLock";

        #endregion

        /// <summary>
        /// Read configuration file form specified location
        /// </summary>
        public SupportAssistAgentConfiguration Read(string configFilePath)
        {
            // Check for configuration file path argument
            if (string.IsNullOrEmpty(configFilePath))
            {
                return null;
            }

            // Creates the directory if it is missing, so a first run returns null instead of
            // throwing.
            DirectoryUtility.CreateDirectory(configFilePath);

            string configFileName = Path.Combine(configFilePath,
                                                 AutoUpdateConstants.ConfigurationFileName);

            if (!File.Exists(configFileName) || !configFileName.IsValidFilePath())
            {
                return null;
            }
            
            // Passing true asks for initial ownership, and WaitOne then waits on a mutex this
            // thread may already own.
            using (Mutex syncMutex = new Mutex(true, Lock))
            {
                // Up to three attempts of three seconds each. If all of them time out, an empty
                // default configuration is returned, not null.
                for (int retryCount = 0; retryCount < MutexWaitTimeSpan; retryCount++)
                {
                    if (syncMutex.WaitOne(TimeSpan.FromSeconds(MutexWaitTimeSpan)))
                    {
                        using (StreamReader readStreamReader = new StreamReader(File.OpenRead(configFileName)))
                        {// open and read configuration file and close..
                            XmlSerializer reader = new XmlSerializer(typeof(SupportAssistAgentConfiguration));

                            SupportAssistAgentConfiguration policyObject =
                                (SupportAssistAgentConfiguration)reader.Deserialize(readStreamReader);

                            // Released only on the success path. A deserialization exception
                            // leaves the mutex held until it is disposed.
                            syncMutex.ReleaseMutex();

                            return policyObject;
                        }
                    }
                }
                return new SupportAssistAgentConfiguration();
            };           
        }

    }
}
