using System;
using Garvovex.Connectors.SDK.Common.Logging;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace Garvovex.Connectors.Rest.Logging
{
    /// <summary>
    /// Log of the REST part of the program; each message carries the pipe name and the source.
    /// </summary>
    public static class RestLogger
    {
        // Until Configure runs, messages go to a logger of the default repository, which has no appenders.
        private static ILog _log = LogManager.GetLogger("RST");
        private static string _pipeName;

        /// <summary>
        /// logStartupAtInfo sets this logger's threshold to Info, so its start-up and run messages
        /// show while its Debug details (such as each fetched url) stay out of the shared file.
        /// </summary>
        public static void Configure(ILog log, string pipeName, bool putWindowsEventLogAppenders, bool logStartupAtInfo)
        {
            _log = log;
            _pipeName = pipeName;
            var logger = (Logger)log.Logger;
            if (putWindowsEventLogAppenders)
            {
                logger.AddAppender(LoggingService.GetDefaultAppender(StandardL4NAppenders.WindEventLog));
            }
            if (logStartupAtInfo)
            {
                logger.Level = Level.Info;
            }
        }

        public static void Debug(string message)
        {
            _log.Debug(Decorate(message));
        }

        public static void Info(string message)
        {
            _log.Info(Decorate(message));
        }

        public static void Error(string message, Exception ex = null)
        {
            _log.Error(Decorate(message), ex);
        }

        private static string Decorate(string message)
        {
            return string.Format("PipeName={0} Source=RST Message={1}", _pipeName, message);
        }
    }
}
