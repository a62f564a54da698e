using System;
using System.Collections.Generic;
using IxroRa.Lanravia.PelraLor.Logging;

namespace IxroRa.Lanravia.PelraLor.Tests
{
    /// <summary>
    /// Library code logs through LanraviaLogger, which must be configured first; this sink discards.
    /// </summary>
    internal sealed class TestLog : ILogger
    {
        static TestLog()
        {
            LanraviaLogger.TurnOffConfigureCheckForTest();
            LanraviaLogger.Configure(new TestLog(), "test", isTestRun: true);
        }

        /// <summary>
        /// Calling this runs the static constructor once per test assembly.
        /// </summary>
        internal static void Ensure()
        {
        }

        public void Log(Type type, LoggingLevel level, string message, Exception exception, IDictionary<string, string> additionalInfo = null)
        {
        }

        public void Shutdown()
        {
        }
    }
}
