/*
 * Reads the agent configuration from a given folder.
 */
namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    public interface IConfigurationReaderWriter
    {
        SupportAssistAgentConfiguration Read(string configFilePath);
    }
}
