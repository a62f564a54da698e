/*
 * Plays the engine side of an EXECUTE whose SELECT fails, and checks that the server closes the
 * named data pipe it opened. TestConnection has one table, t. It hands back a streaming table for
 * "streamed" and makes that table's size lookup throw. TestServer lets the test feed requests
 * straight into HandleRequest. The test creates the pipe, sends EXECUTE with the query and the
 * pipe name, then waits for the server to connect and for the pipe to reach its end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Xunit;

namespace IxroRa.Lanravia.PelraLor.Tests
{
    /// <summary>
    /// Run alone: a garbage collection during a parallel test would close a data pipe left open.
    /// </summary>
    [CollectionDefinition(nameof(ExecuteTests), DisableParallelization = true)]
    [Collection(nameof(ExecuteTests))]
    public class ExecuteTests
    {
        public ExecuteTests()
        {
            TestLog.Ensure();
        }

        /// <summary>
        /// One table, t; a SELECT from "streamed" gives a streaming table whose size lookup fails.
        /// </summary>
        private sealed class TestConnection : LanraviaConnection
        {
            public override void Init()
            {
                MTables.Add(new LanraviaTable { TableName = "t", Fields = new[] { new LanraviaField { FieldName = "a" } } });
            }

            public override LanraviaDataTable ExtractQuery(string query, List<LanraviaTable> tables, EngineCallContext engineCallContext)
            {
                return query == "SELECT * FROM streamed" ? new LanraviaStreamingDataTable(MTables[0]) : base.ExtractQuery(query, tables, engineCallContext);
            }

            protected override long GetDataStreamSize(LanraviaStreamingDataTable table, EngineCallContext engineCallContext)
            {
                // Throwing here makes the streamed case fail after the table exists, so the pipe
                // must also be closed on this later path.
                throw new IOException("No size.");
            }
        }

        private sealed class TestServer : LanraviaServer
        {
            public override string CreateConnectionString() => null;
            public override LanraviaConnection CreateConnection() => new TestConnection();

            public LanraviaReply Handle(LanraviaCommand command, params string[] parameters)
            {
                return HandleRequest(new LanraviaRequest { Command = command, Parameters = parameters });
            }
        }

        [Theory]
        [InlineData("SELECT * FROM nosuchtable")]    // ExtractQuery throws
        [InlineData("SELECT * FROM streamed")]       // the size lookup fails
        public void FailedSelectClosesTheDataPipe(string query)
        {
            var server = new TestServer();
            // CONNECT comes first so that EXECUTE has a connection to run on.
            server.Handle(LanraviaCommand.LANRAVIA_CONNECT, "");
            // A fresh GUID-based name keeps this pipe from colliding with any other pipe of the
            // same name.
            string name = "d" + Guid.NewGuid().ToString("N");
            using (var engine = new NamedPipeServerStream(name))
            {
                Task connected = engine.WaitForConnectionAsync();
                // Record.Exception swallows whatever EXECUTE throws, because only the pipe's state
                // is checked.
                Record.Exception(() => server.Handle(LanraviaCommand.LANRAVIA_EXECUTE, query, name));
                Assert.True(connected.Wait(10000));

                // ReadByte blocks while the server's end stays open, so it runs on a task with a 2
                // s wait. A result of -1 means the stream ended, which shows the server closed its
                // end.
                Task<int> read = Task.Run(() => engine.ReadByte());
                Assert.True(read.Wait(2000), "The data pipe was left open.");
                Assert.Equal(-1, read.Result);
            }
        }
    }
}
