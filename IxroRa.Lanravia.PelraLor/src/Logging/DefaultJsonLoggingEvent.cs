/*
 * A log4net event that carries a string dictionary for DefaultJsonLayout to emit, with the logger
 * name fixed to "CustomLogger".
 */
using System.Collections.Generic;
using log4net.Core;
using log4net.Repository;

namespace IxroRa.Lanravia.PelraLor.Logging
{
    public class DefaultJsonLoggingEvent : LoggingEvent
    {
        public IDictionary<string, string> AdditionalInfo { get; }

        public DefaultJsonLoggingEvent(
            System.Type type,
            ILoggerRepository repository,
            Level level,
            string message,
            System.Exception exception,
            IDictionary<string, string> additionalInfo)
            : base(type, repository, "CustomLogger", level, message, exception)
        {
            // An empty dictionary replaces null so the layout can iterate without a check. A
            // non-null dictionary is stored by reference, not copied.
            if (additionalInfo == null)
            {
                additionalInfo = new Dictionary<string, string>();
            }
            AdditionalInfo = additionalInfo;
        }
    }
}
