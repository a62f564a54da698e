/*
 * Logging contract: Log takes a type, level, message, optional exception and extra key/value
 * pairs; Shutdown ends logging.
 */
using System;
using System.Collections.Generic;

namespace IxroRa.Lanravia.PelraLor.Logging
{
    public interface ILogger
    {
        void Log(Type type, LoggingLevel level, string message, Exception exception, IDictionary<string, string> additionalInfo = null);
        void Shutdown();
    }
}
