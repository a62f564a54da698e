using log4net;
using log4net.Repository.Hierarchy;

namespace Garvovex.Connectors.SDK.Common.Logging
{
    /// <summary>
    /// Log of the SDK part of the program; each message carries the pipe name and the source.
    /// </summary>
    public static class SdkLogger
    {
        // Until Configure runs, messages go to a logger of the default repository, which has no appenders.
        private static ILog _log = LogManager.GetLogger("SDK");
        private static string _pipeName;

        public static void Configure(ILog log, string pipeName, bool putWindowsEventLogAppenders)
        {
            _log = log;
            _pipeName = pipeName;
            if (putWindowsEventLogAppenders)
            {
                ((Logger)log.Logger).AddAppender(LoggingService.GetDefaultAppender(StandardL4NAppenders.WindEventLog));
            }
        }

        public static void Info(string message)
        {
            _log.Info(Decorate(message));
        }

        private static string Decorate(string message)
        {
            return string.Format("PipeName={0} Source=SDK Message={1}", _pipeName, message);
        }
    }
}
