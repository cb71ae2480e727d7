namespace Torritix.SupportAssist.Client.DownloadManager
{
    /// <summary>
    /// The folder a download's output path is resolved against.
    /// </summary>
    public enum EBaseLocation
    {
        SupportAssistProgramDataDirectory,
        TemporaryDownloadDirectory
    }
}
