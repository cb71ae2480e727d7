namespace Torritix.SupportAssist.Client.Utilities.Contracts
{
    /// <summary>
    /// Reads the agent's named settings.
    /// </summary>
    public interface IRegistryUtility
    {
        string GetPropertyValue(string name);
    }
}
