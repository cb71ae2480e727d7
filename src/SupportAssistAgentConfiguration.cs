namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    /// <summary>
    /// Root of SupportAssistAgentConfiguration.xml.
    /// </summary>
    public class SupportAssistAgentConfiguration
    {
    }
}
