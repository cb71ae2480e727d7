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
            
            // No initial ownership is asked for: WaitOne takes the mutex, and it is released once.
            using (Mutex syncMutex = new Mutex(false, Lock))
            {
                // Up to three attempts of three seconds each. If all of them time out, an empty
                // default configuration is returned, not null.
                for (int retryCount = 0; retryCount < MutexWaitTimeSpan; retryCount++)
                {
                    if (syncMutex.WaitOne(TimeSpan.FromSeconds(MutexWaitTimeSpan)))
                    {
                        try
                        {
                            using (StreamReader readStreamReader = new StreamReader(File.OpenRead(configFileName)))
                            {// open and read configuration file and close..
                                XmlSerializer reader = new XmlSerializer(typeof(SupportAssistAgentConfiguration));

                                return (SupportAssistAgentConfiguration)reader.Deserialize(readStreamReader);
                            }
                        }
                        finally
                        {
                            // Released whether the file was read or deserialization threw.
                            syncMutex.ReleaseMutex();
                        }
                    }
                }
                return new SupportAssistAgentConfiguration();
            }
        }

    }
}
