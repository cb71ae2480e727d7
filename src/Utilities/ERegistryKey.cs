namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// Names of the agent's settings read through IRegistryUtility.
    /// </summary>
    public enum ERegistryKey
    {
        AllowRevisionUpgrade
    }
}
