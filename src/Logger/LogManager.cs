using System;

namespace Torritix.SupportAssist.Client.Logger
{
    /// <summary>
    /// Hands out loggers named after the type that logs.
    /// </summary>
    public static class LogManager
    {
        public static ILogger GetLogger(Type type)
        {
            return new TraceLogger(type.Name);
        }
    }
}
