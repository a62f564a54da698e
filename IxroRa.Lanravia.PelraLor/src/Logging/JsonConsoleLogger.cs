/*
 * An ILogger that writes through a named log4net repository using DefaultJsonLoggingEvent, so a
 * JSON layout can emit the additional info as separate fields. Log looks up the logger by
 * repository and log name, unwraps the underlying log4net logger and passes it an event built with
 * the mapped level. Shutdown writes its debug entry before calling LogManager.Shutdown, because
 * the entry must go out while the appenders are still open.
 */
using log4net;
using log4net.Config;
using log4net.Repository;

namespace IxroRa.Lanravia.PelraLor.Logging
{
    using System;
    using log4net.Appender;
    using log4net.Core;
    using System.Collections.Generic;

    public class JsonConsoleLogger : ILogger
    {
        private static readonly string DEFAULT_REPO_NAME = "dotnetcoreconnector";

        private string _repoName;
        private string _logName;

        public JsonConsoleLogger(string repoName = null)
        {
            // A null or empty name falls back to "dotnetcoreconnector", so Log and GetLog always
            // address a named repository.
            _repoName = string.IsNullOrEmpty(repoName) ? DEFAULT_REPO_NAME : repoName;
        }

        public void Configure(string logName, Level level)
        {
            // Converts the log4net level with MapFromLog4netLevel and hands off to the
            // LoggingLevel overload.
            Configure(logName, MapFromLog4netLevel(level));
        }

        public void Configure(string logName, LoggingLevel level)
        {
            throw new Exception("JsonConsoleLogger is for dotnet core use only!");
        }

        public void Log(Type type, LoggingLevel level, string message, Exception exception, IDictionary<string, string> additionalInfo = null)
        {
            // The cast to ILoggerWrapper exposes the raw log4net logger, which accepts a
            // ready-made LoggingEvent. ILog's own methods would build a plain event and drop the
            // additional info.
            var loggerWrapper = (ILoggerWrapper)GetLog();
            loggerWrapper.Logger.Log(new DefaultJsonLoggingEvent(
                type,
                LogManager.GetRepository(_repoName),
                MapToLog4netLevel(level),
                message,
                exception,
                additionalInfo));
        }

        public void Shutdown()
        {
            DebugLog($"About to shutdown logger '{_logName}'.");
            LogManager.Shutdown();
        }

        /// <summary>
        /// Any value outside the five named levels maps to Info, for example a LoggingLevel cast
        /// from 7.
        /// </summary>
        private static Level MapToLog4netLevel(LoggingLevel level)
        {
            switch (level)
            {
                case LoggingLevel.Debug:
                    return Level.Debug;
                case LoggingLevel.Info:
                    return Level.Info;
                case LoggingLevel.Warn:
                    return Level.Warn;
                case LoggingLevel.Error:
                    return Level.Error;
                case LoggingLevel.Fatal:
                    return Level.Fatal;
                default:
                    return Level.Info;
            }
        }

        /// <summary>
        /// Compares Level.Value rather than references, so a level with the same number as one of
        /// the five known levels matches it. Any other level, such as Notice, becomes Info.
        /// </summary>
        private static LoggingLevel MapFromLog4netLevel(Level level)
        {
            if (level.Value == Level.Debug.Value)
            {
                return LoggingLevel.Debug;
            }
            if (level.Value == Level.Info.Value)
            {
                return LoggingLevel.Info;
            }
            if (level.Value == Level.Warn.Value)
            {
                return LoggingLevel.Warn;
            }
            if (level.Value == Level.Error.Value)
            {
                return LoggingLevel.Error;
            }
            if (level.Value == Level.Fatal.Value)
            {
                return LoggingLevel.Fatal;
            }
            return LoggingLevel.Info;
        }

        private ILog GetLog()
        {
            return LogManager.GetLogger(_repoName, _logName);
        }

        private void DebugLog(string message)
        {
            // Tags the logger's own entries with Source "Logging".
            var additionalInfo = new Dictionary<string, string>();
            additionalInfo.Add("Source", "Logging");
            Log(typeof(JsonConsoleLogger), LoggingLevel.Debug, message, null, additionalInfo);
        }
    }
}
