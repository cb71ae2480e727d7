namespace Torritix.SupportAssist.Client.DomainModel
{
    /// <summary>
    /// The agent's project type; the names are compared as text, so they stay lower case.
    /// </summary>
    public enum EProjectType
    {
        consumer,
        commercial
    }
}
