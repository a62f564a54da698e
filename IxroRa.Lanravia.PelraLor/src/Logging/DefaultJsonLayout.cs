/*
 * A log4net layout that renders each event as one line of JSON. It fills TimeStamp, Thread and
 * Level, then copies the AdditionalInfo of a DefaultJsonLoggingEvent, then sets Message and
 * Exception. Events of any other type get only the fixed fields.
 */
using System.Collections.Generic;
using System.IO;
using log4net.Layout;
using log4net.Core;
using Newtonsoft.Json;

namespace IxroRa.Lanravia.PelraLor.Logging
{
    public class DefaultJsonLayout : LayoutSkeleton
    {
        /// <summary>
        /// FFF drops trailing zero digits, so 120 ms prints as ".12" and the length of the fraction
        /// varies.
        /// </summary>
        private static readonly string DATE_TIME_FORMAT_STRING_WITH_MS = "dd-MM-yyyy HH:mm:ss.FFF";

        public DefaultJsonLayout()
        {
            // False tells log4net that this layout writes the exception itself, as the Exception
            // field.
            IgnoresException = false;
        }

        public override void ActivateOptions()
        {
        }

        public override void Format(TextWriter writer, LoggingEvent loggingEvent)
        {
            var map = new Dictionary<string, object>();

            map["TimeStamp"] = loggingEvent.TimeStamp.ToStringInvariant(DATE_TIME_FORMAT_STRING_WITH_MS);
            map["Thread"] = loggingEvent.ThreadName;
            map["Level"] = loggingEvent.Level.ToString();

            if (loggingEvent is DefaultJsonLoggingEvent jsonLoggingEvent)
            {
                foreach (var kvp in jsonLoggingEvent.AdditionalInfo)
                {
                    if (!string.IsNullOrWhiteSpace(kvp.Key))
                    {
                        // Later writes replace earlier ones. An extra key "Level" overwrites the
                        // event level, but Message and Exception are set after this loop, so they
                        // always win.
                        map[kvp.Key] = kvp.Value;
                    }
                }
            }

            map["Message"] = loggingEvent.RenderedMessage;
            // With no exception the value is null and serializes as JSON null.
            map["Exception"] = loggingEvent.ExceptionObject?.ToString();

            writer.Write(JsonConvert.SerializeObject(map));
            writer.WriteLine();
        }
    }
}
