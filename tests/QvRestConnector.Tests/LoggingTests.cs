/*
 * Checks the two ways LanraviaLogger delivers messages. With no ILog set, it prints to the
 * console. With a log4net logger set, the library's default rolling debug appender writes one JSON
 * object per event. Both tests switch the logger to other sinks, so each one puts back the Quiet
 * logger from TestBase before it asserts, keeping later tests silent.
 */
using System;
using System.IO;
using System.Linq;
using Garvovex.Connectors.SDK.Common.Logging;
using IxroRa.Lanravia.PelraLor.Logging;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QvRestConnector.Tests
{
    public class LoggingTests : TestBase
    {
        [Fact]
        public void LanraviaLoggerThroughConsoleLogger()
        {
            // Console output is captured in a StringWriter, and the finally block puts the real
            // writer back even if logging throws.
            var console = new StringWriter();
            var original = Console.Out;
            Console.SetOut(console);
            try
            {
                // The ILog sink wins while one is set, so it is cleared for this test.
                LanraviaLogger.Configure(new ConsoleLogger(), "pipe-c");
                LanraviaLogger.Configure((ILog)null, "pipe-c");
                LanraviaLogger.Error("console check", new Exception("boom"));
            }
            finally
            {
                Console.SetOut(original);
                // Restoring Quiet inside finally means a failed Error call cannot leave the
                // console sink active for tests that run afterwards.
                LanraviaLogger.Configure(Quiet, "tests");
            }

            // Empty entries are dropped so a trailing newline does not count, leaving exactly the
            // message line followed by the exception's message line.
            Assert.Equal(new[] { "console check", "boom" }, console.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void DefaultFileAppenderWritesOneJsonLinePerEvent()
        {
            // A GUID marker names a fresh repository that holds only this test's appenders, and it
            // tags each line so this run's events can be picked out of a log file that may also
            // hold older lines.
            string marker = Guid.NewGuid().ToString("N");
            var repository = LogManager.CreateRepository(marker);
            var logger = (Logger)LogManager.GetLogger(marker, "LANRAVIA").Logger;
            var file = (FileAppender)LoggingService.GetDefaultAppender(StandardL4NAppenders.DebugSysRoll);
            logger.AddAppender(file);
            // The event log appender takes the warning and the error too; under Mono it drops them.
            logger.AddAppender(LoggingService.GetDefaultAppender(StandardL4NAppenders.WindEventLog));
            // The repository was filled by hand rather than from a config file, so it is marked
            // configured here.
            repository.Configured = true;

            LanraviaLogger.Configure(LogManager.GetLogger(marker, "LANRAVIA"), "pipe-j");
            LanraviaLogger.Debug(marker + " one");
            LanraviaLogger.Warn(marker + " two");
            LanraviaLogger.Error(marker + " three", new Exception("line1" + Environment.NewLine + "line2"));
            LanraviaLogger.Configure(Quiet, "tests");

            // Each matching line must parse on its own as a JSON object, so every event has to
            // stay on one physical line.
            var events = File.ReadAllLines(file.File).Where(line => line.Contains(marker)).Select(JObject.Parse).ToList();
            Assert.Equal(new[] { "DEBUG", "WARN", "ERROR" }, events.Select(e => (string)e["Level"]));
            // The message carries the pipe name passed to Configure and the logger name "LANRAVIA"
            // before the text.
            Assert.StartsWith("PipeName=pipe-j Source=LANRAVIA", (string)events[0]["Message"]);
            // The exception text held a newline, yet the event is still a single line whose
            // Exception value includes "line2", so the newline was escaped inside the JSON.
            Assert.Contains("line2", (string)events[2]["Exception"]);
        }
    }
}
