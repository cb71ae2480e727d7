using System.Diagnostics;

namespace Torritix.SupportAssist.Client.Logger
{
    /// <summary>
    /// Writes each message with its level and the logging type's name through Trace.
    /// </summary>
    public class TraceLogger : ILogger
    {
        private readonly string _name;

        public TraceLogger(string name)
        {
            _name = name;
        }

        public void Info(string message)
        {
            Trace.WriteLine($"INFO {_name}: {message}");
        }

        public void Error(string message)
        {
            Trace.WriteLine($"ERROR {_name}: {message}");
        }
    }
}
