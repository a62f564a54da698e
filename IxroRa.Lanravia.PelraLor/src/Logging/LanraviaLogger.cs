/*
 * A static logging front backed by a log4net ILog or an ILogger, chosen through Configure. Each
 * level method tests _log first. When _log is set, the message goes to it as text, prefixed by
 * DecorateMessage when decoration is on. Otherwise it goes to _logger as the raw message plus an
 * AdditionalInfoHelper dictionary of the pipe name, source, call context fields and custom
 * properties. Overloads without a context pass EngineCallContext.UnavailableEngineCallContext. One
 * Configure overload must run before any log call, because the else branch calls _logger directly.
 */
using System;
using System.Collections.Generic;

namespace IxroRa.Lanravia.PelraLor.Logging
{
    using log4net;
    using log4net.Core;

    public static class LanraviaLogger
    {
        /// <summary>
        /// Written as the Source value both in the decorated prefix and in the additional info
        /// dictionary.
        /// </summary>
        private static string _source = "LANRAVIA";
        private static ILogger _logger;
        private static ILog _log;
        /// <summary>
        /// Also becomes the PipeName entry in the dictionaries built by AdditionalInfoHelper.
        /// </summary>
        private static string _pipeName;
        // When true, messages written through the log4net log are prefixed
        // with the pipe name, the source and the call context summary
        private static bool _decorateMessage;

        // Allow tests to turn off configure check
        private static bool _configureCheck = true;

        /// <summary>
        /// Lets a test call Configure again after a sink is set. The flag is static, so it stays
        /// off for the rest of the process.
        /// </summary>
        public static void TurnOffConfigureCheckForTest()
        {
            _configureCheck = false;
        }

        /// <summary>
        /// Shared guard for both public overloads. With the check on, a second Configure throws
        /// unless isTestRun is true. When the check passes, the pipe name and decoration flag are
        /// replaced. The caller sets the sink field only after this returns, so a call that throws
        /// leaves the earlier sink in place.
        /// </summary>
        private static void Configure(string pipeName, bool isTestRun = false, bool decorateMessage = true)
        {
            if (_configureCheck)
            {
                if (_logger != null || _log != null)
                {
                    if (!isTestRun)
                    {
                        throw new InvalidOperationException("Configure called more than once!");
                    }
                }
            }
            _pipeName = pipeName;
            _decorateMessage = decorateMessage;
        }

        public static void Configure(ILogger logger, string pipeName, bool isTestRun = false, bool decorateMessage = true)
        {
            // Setting the ILogger does not clear an earlier ILog. Because every level method tests
            // _log first, an ILog set through the other overload still receives all output.
            Configure(pipeName, isTestRun, decorateMessage);
            _logger = logger;
        }

        public static void Configure(ILog log, string pipeName, bool isTestRun = false, bool decorateMessage = true)
        {
            // Once this log is set, every level method takes the _log branch, and
            // customLogProperties are dropped because only the decorated text is passed.
            Configure(pipeName, isTestRun, decorateMessage);
            _log = log;
        }

        public static void Info(string message)
        {
            Info(message, EngineCallContext.UnavailableEngineCallContext);
        }

        public static void Info(string message, EngineCallContext engineCallContext, IDictionary<string, string> customLogProperties = null)
        {
            if (_log != null)
            {
                _log.Info(DecorateMessage(engineCallContext, message));
            }
            else
            {
                // The message goes out undecorated here, because the pipe name, source and context
                // travel as separate dictionary entries instead.
                _logger.Log(typeof(LanraviaLogger), LoggingLevel.Info, message, null,
                    AdditionalInfoHelper.GetAdditionalInfo(_pipeName, _source, engineCallContext, customLogProperties));
            }
        }

        public static void Fatal(string message, Exception ex = null)
        {
            Fatal(message, EngineCallContext.UnavailableEngineCallContext, ex);
        }

        public static void Fatal(string message, EngineCallContext engineCallContext, Exception ex = null, IDictionary<string, string> customLogProperties = null)
        {
            if (_log != null)
            {
                // Fatal and Error pass the exception to either sink. Info, Warn and Debug have no
                // exception parameter.
                _log.Fatal(DecorateMessage(engineCallContext, message), ex);
            }
            else
            {
                _logger.Log(typeof(LanraviaLogger), LoggingLevel.Fatal, message, ex,
                    AdditionalInfoHelper.GetAdditionalInfo(_pipeName, _source, engineCallContext, customLogProperties));
            }
        }

        public static void Error(string message, Exception ex = null)
        {
            Error(message, EngineCallContext.UnavailableEngineCallContext, ex);
        }

        public static void Error(string message, EngineCallContext engineCallContext, Exception ex = null, IDictionary<string, string> customLogProperties = null)
        {
            if (_log != null)
            {
                _log.Error(DecorateMessage(engineCallContext, message), ex);
            }
            else
            {
                _logger.Log(typeof(LanraviaLogger), LoggingLevel.Error, message, ex,
                    AdditionalInfoHelper.GetAdditionalInfo(_pipeName, _source, engineCallContext, customLogProperties));
            }
        }

        public static void Warn(string message)
        {
            Warn(message, EngineCallContext.UnavailableEngineCallContext);
        }

        public static void Warn(string message, EngineCallContext engineCallContext, IDictionary<string, string> customLogProperties = null)
        {
            if (_log != null)
            {
                _log.Warn(DecorateMessage(engineCallContext, message));
            }
            else
            {
                _logger.Log(typeof(LanraviaLogger), LoggingLevel.Warn, message, null,
                    AdditionalInfoHelper.GetAdditionalInfo(_pipeName, _source, engineCallContext, customLogProperties));
            }
        }

        public static void Debug(string message)
        {
            Debug(message, EngineCallContext.UnavailableEngineCallContext);
        }

        public static void Debug(string message, EngineCallContext engineCallContext,
            IDictionary<string, string> customLogProperties = null)
        {
            if (_log != null)
            {
                _log.Debug(DecorateMessage(engineCallContext, message));
            }
            else
            {
                _logger.Log(typeof(LanraviaLogger), LoggingLevel.Debug, message, null,
                    AdditionalInfoHelper.GetAdditionalInfo(_pipeName, _source, engineCallContext, customLogProperties));
            }
        }

        /// <summary>
        /// Example output: "PipeName=p1 Source=LANRAVIA &lt;context summary&gt; Message=started".
        /// </summary>
        private static string DecorateMessage(EngineCallContext engineCallContext, string message)
        {
            // With decoration off, the message passes through unchanged, so the ILog path then
            // carries no pipe name, source or context.
            if (_decorateMessage)
            {
                return $"PipeName={_pipeName} Source={_source} {engineCallContext.GetLogInfoSummary()} Message={message}";
            }
            return message;
        }
    }
}
