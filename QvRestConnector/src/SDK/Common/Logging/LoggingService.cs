using System.IO;
using IxroRa.Lanravia.PelraLor.Logging;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;

namespace Garvovex.Connectors.SDK.Common.Logging
{
    public static class LoggingService
    {
        public static string RepositoryName { get; set; }

        public static string LogName { get; set; }

        /// <summary>
        /// Builds and activates one of the standard appenders. The log file is
        /// QvRestConnector/QvRestConnector.log in the temp folder, shared by every connector process,
        /// so it takes the lock only while writing.
        /// </summary>
        public static IAppender GetDefaultAppender(StandardL4NAppenders appender)
        {
            AppenderSkeleton result;
            if (appender == StandardL4NAppenders.DebugSysRoll)
            {
                result = new RollingFileAppender
                {
                    File = Path.Combine(Path.GetTempPath(), "QvRestConnector", "QvRestConnector.log"),
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Size,
                    MaximumFileSize = "10MB",
                    MaxSizeRollBackups = 5,
                    LockingModel = new FileAppender.MinimalLock(),
                    Layout = new DefaultJsonLayout(),
                    Threshold = Level.Debug
                };
            }
            else
            {
                // Under Mono the event log discards entries unless MONO_EVENTLOG_TYPE names a store.
                result = new EventLogAppender
                {
                    ApplicationName = "QvRestConnector",
                    Layout = new PatternLayout("%message%newline%exception"),
                    Threshold = Level.Warn
                };
            }
            result.Name = appender.ToString();
            result.ActivateOptions();
            return result;
        }
    }
}
