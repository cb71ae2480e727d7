namespace Torritix.SupportAssist.Client.Logger
{
    /// <summary>
    /// Writes informational and error messages.
    /// </summary>
    public interface ILogger
    {
        void Info(string message);
        void Error(string message);
    }
}
