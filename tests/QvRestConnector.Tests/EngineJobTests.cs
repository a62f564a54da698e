/*
 * Runs the built connector as a separate process and talks to it over the engine pipe protocol.
 * ConnectorProcess is shared by all tests in EngineJobTests. It serves one fixed JSON document and
 * holds one EngineSession to the connector. Every test starts from a session the constructor has
 * just connected, so any test that disconnects must connect again before it ends. The standalone,
 * rejected-packet and GC tests start extra connector processes with mono to check file output,
 * pipe-error replies and exit behaviour. Rows render a decoded table as comma-joined formatted
 * cells, so expected results can be compared as strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using EngineStandIn;
using IxroRa.Lanravia.PelraLor;
using Xunit;
using static IxroRa.Lanravia.PelraLor.LanraviaCommand;
using static IxroRa.Lanravia.PelraLor.LanraviaResult;

namespace QvRestConnector.Tests
{
    /// <summary>
    /// Serves the test JSON and keeps one connector process (the built exe under Mono) connected to it.
    /// </summary>
    public sealed class ConnectorProcess : IDisposable
    {
        public static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QvRestConnector.exe");
        /// <summary>
        /// The items array holds two objects. The first id is an integer and the second is 2.5, and
        /// the second note is null.
        /// </summary>
        public readonly JsonServer Json = new JsonServer(@"{""shop"":""Corner"",""items"":[{""id"":1,""title"":""Apple"",""note"":""fresh""},{""id"":2.5,""title"":""Bread"",""note"":null}]}");
        public readonly EngineSession Session = EngineSession.Start(Exe);

        public string Connect => "url=" + Json.Url;

        public void Dispose()
        {
            // The session is closed before the JSON server, which it may still be using.
            Session.Dispose();
            Json.Dispose();
        }
    }

    /// <summary>
    /// IClassFixture shares one ConnectorProcess among all tests in this class, so each test leaves
    /// the session connected for the next one.
    /// </summary>
    public class EngineJobTests : IClassFixture<ConnectorProcess>
    {
        private readonly ConnectorProcess _connector;

        public EngineJobTests(ConnectorProcess connector)
        {
            _connector = connector;
            // Every job starts connected; a refused CONNECT leaves the open connection as it is.
            Send(LANRAVIA_CONNECT, connector.Connect);
        }

        private LanraviaReply Send(LanraviaCommand command, params string[] parameters)
        {
            return _connector.Session.Send(command, parameters);
        }

        /// <summary>
        /// Asserts an OK reply and a table that reached its end, so callers only ever see complete
        /// results.
        /// </summary>
        private DecodedTable Execute(string query, params string[] more)
        {
            LanraviaReply reply = _connector.Session.Execute(query, more, out DecodedTable table);
            Assert.Equal(LANRAVIA_OK, reply.Result);
            Assert.True(table.Ended);
            return table;
        }

        private static string[] Rows(DecodedTable table)
        {
            // Each row becomes its cells, formatted by DecodedTable.Format and joined by commas,
            // for example "fresh,1,Apple".
            return table.Rows.Select(row => string.Join(",", row.Select(DecodedTable.Format))).ToArray();
        }

        [Fact]
        public void SecondConnectIsRefusedAndDisconnectEndsTheConnection()
        {
            // The constructor has already connected, so a second CONNECT is refused.
            Assert.Equal(LANRAVIA_UNEXPECTED_COMMAND, Send(LANRAVIA_CONNECT, _connector.Connect).Result);
            Assert.Equal(LANRAVIA_OK, Send(LANRAVIA_DISCONNECT).Result);
            // Once disconnected, even a TABLES request is refused.
            Assert.Equal(LANRAVIA_UNEXPECTED_COMMAND, _connector.Session.Execute("TABLES", new string[0], out _).Result);
            // Connecting again leaves the shared session as the next test expects it.
            Assert.Equal(LANRAVIA_OK, Send(LANRAVIA_CONNECT, _connector.Connect).Result);
        }

        [Fact]
        public void TablesListsRootAndTheArrayTable()
        {
            // "root" is the top-level object and "items" is its array, and both are listed as
            // tables.
            Assert.Equal(new[] { "root,TABLE", "items,TABLE" }, Rows(Execute("TABLES")));
        }

        [Fact]
        public void ColumnsListsNamesAndTypes()
        {
            // id is listed as a real and note as text, even though the second note is null.
            Assert.Equal(new[] { "items,id,LANRAVIA_IEEE_REAL,true,,false", "items,title,LANRAVIA_TEXT,true,,false", "items,note,LANRAVIA_TEXT,true,,false" },
                Rows(Execute("COLUMNS", "TABLE_NAME=items")));
        }

        [Fact]
        public void SelectOfChosenFieldsSendsNumberTextAndNoValue()
        {
            DecodedTable table = Execute("SELECT note, id, title FROM items");
            Assert.Equal("items", table.TableName);
            Assert.Equal(new[] { "note", "id", "title" }, table.FieldNames);
            // Fields come back in the order the SELECT named them. The null note prints as
            // "(null)", and the id 1 prints without a fraction.
            Assert.Equal(new[] { "fresh,1,Apple", "(null),2.5,Bread" }, Rows(table));
        }

        [Theory]
        [InlineData("SELECT FROM items", LANRAVIA_SYNTAX_ERROR, "Invalid query: SELECT FROM items")]
        [InlineData("SELECT * FROM shelves", LANRAVIA_TABLE_NOT_FOUND, "Table not found: shelves")]
        [InlineData("SELECT title, price FROM items", LANRAVIA_FIELD_NOT_FOUND, "Field not found: price")]
        public void SelectErrorIsRepliedAndKeptForGetExecuteError(string query, LanraviaResult result, string message)
        {
            LanraviaReply reply = _connector.Session.Execute(query, new string[0], out _);
            Assert.Equal(result, reply.Result);
            // The error message is the result name, a colon and then the text, for example
            // "LANRAVIA_TABLE_NOT_FOUND: Table not found: shelves".
            Assert.Equal(result + ": " + message, reply.ErrorMessage);
            // GET_EXECUTE_ERROR returns that same text as its only output value.
            Assert.Equal(new[] { reply.ErrorMessage }, Send(LANRAVIA_GET_EXECUTE_ERROR).OutputValues);
        }

        [Theory]
        [InlineData("GetCustomCaption", LANRAVIA_OK, "Select REST data")]
        [InlineData("HaveStarField", LANRAVIA_OK, "true")]
        [InlineData("DisableIxroRaSelectButton", LANRAVIA_OK, "true")]
        [InlineData("Unknown", LANRAVIA_UNSUPPORTED_COMMAND, null)]
        public void GenericCommands(string command, LanraviaResult result, string output)
        {
            LanraviaReply reply = Send(LANRAVIA_GENERIC_COMMAND, command);
            Assert.Equal(result, reply.Result);
            // SingleOrDefault gives null for the unknown command, which has no output value, and
            // would throw if there were more than one.
            Assert.Equal(output, reply.OutputValues.SingleOrDefault());
        }

        [Fact]
        public void JsonRequestGetTablesOverThePipe()
        {
            // Disconnecting first shows that JsonRequest works without the session's connection.
            Send(LANRAVIA_DISCONNECT);
            // Credentials in the statement itself, as the connection dialog writes them.
            LanraviaReply reply = Send(LANRAVIA_GENERIC_COMMAND, "JsonRequest", "getTables", "CUSTOM CONNECT TO \"" + _connector.Connect + ";userid=u;password=p\"", "", "");
            Assert.Equal(@"{""qTables"":[{""qName"":""root""},{""qName"":""items""}]}", reply.OutputValues.Single());
            // The userid and password from the statement reach the JSON server as a Basic
            // Authorization header.
            Assert.Equal("Basic dTpw", _connector.Json.Authorization);
            // The request's own connection does not become the session's.
            Assert.Equal(LANRAVIA_OK, Send(LANRAVIA_CONNECT, _connector.Connect).Result);
        }

        [Fact]
        public void EditSelectEndsInAnErrorHereAndLeavesTheSessionsConnection()
        {
            // A second server stands for another source, so the test can show that the session
            // stays on the fixture's server.
            using (var other = new JsonServer(@"[{""a"":1}]"))
            {
                // The connection string is parameter 1; the dialog cannot open here (no user32.dll).
                Assert.Equal(LANRAVIA_UNKNOWN_ERROR, Send(LANRAVIA_EDIT_SELECT, "", "url=" + other.Url).Result);
                // With one parameter there is no connection string.
                Assert.Equal("LANRAVIA_UNKNOWN_ERROR: The connection string has no url.", Send(LANRAVIA_EDIT_SELECT, "url=" + other.Url).ErrorMessage);
            }
            // TABLES still lists the fixture's JSON, so EDIT_SELECT left the session's connection
            // in place.
            Assert.Equal(new[] { "root,TABLE", "items,TABLE" }, Rows(Execute("TABLES")));
        }

        [Fact]
        public void StandaloneWritesTheSelectedRowsToAFile()
        {
            string file = Path.GetTempFileName();
            // An earlier, longer output in the file is replaced, not overwritten in place.
            File.WriteAllBytes(file, new byte[4096]);
            // Standalone mode takes key=value arguments for connectString, targetPath and query,
            // each quoted because it may contain spaces.
            var run = System.Diagnostics.Process.Start("mono", string.Format("\"{0}\" -standalone \"connectString={1}\" \"targetPath={2}\" \"query=SELECT title, note FROM items\"", ConnectorProcess.Exe, _connector.Connect, file));
            run.WaitForExit();
            Assert.Equal(0, run.ExitCode);
            using (var stream = File.OpenRead(file))
            {
                Assert.Equal(new[] { "Apple,fresh", "Bread,(null)" }, Rows(DecodedTable.Read(stream)));
                // Position equals Length once the table has been read, so nothing from the earlier
                // 4096 bytes remains after it.
                Assert.Equal(stream.Length, stream.Position);
            }
            File.Delete(file);
        }

        [Fact]
        public void RejectedPacketGetsOnePipeErrorReplyAndEndsTheRun()
        {
            string name = "engine_" + Guid.NewGuid().ToString("N");
            using (var pipe = new NamedPipeServerStream(name))
            using (var run = System.Diagnostics.Process.Start("mono", string.Format("\"{0}\" 0 {1}", ConnectorProcess.Exe, name)))
            {
                pipe.WaitForConnection();
                // A packet whose terminator is not the zero byte.
                pipe.Write(new byte[] { 0, 0, 0, 5, (byte)'<', (byte)'a', (byte)'/', (byte)'>', 1 }, 0, 9);
                var header = new byte[4];
                Assert.Equal(4, pipe.Read(header, 0, 4));
                // The body length is the last two header bytes read big-endian. The sent header
                // 0,0,0,5, for example, gives 5.
                var body = new byte[header[2] << 8 | header[3]];
                // One Read may return fewer bytes than asked for, so the loop keeps reading until
                // the body is full or the stream ends.
                for (int read = 0, n = 1; read < body.Length && n > 0; read += n = pipe.Read(body, read, body.Length - read)) { }
                // The last body byte is the terminator and is dropped, and a leading BOM is
                // trimmed before the XML is parsed.
                Assert.Equal(LANRAVIA_PIPE_ERROR, LanraviaReply.CreateLanraviaReplyFromXmlString(Encoding.UTF8.GetString(body, 0, body.Length - 1).TrimStart('\uFEFF')).Result);

                Assert.True(run.WaitForExit(60000));
                // The connector has exited, so what it sent after that reply is all in the pipe: nothing.
                Assert.Equal(-1, pipe.ReadByte());
            }
        }

        [Fact]
        public void ForceGcIntervalLogsGcLinesAndTerminateExitsWithZero()
        {
            // This test uses its own session instead of the shared one, because TERMINATE ends the
            // process.
            using (var session = EngineSession.Start(ConnectorProcess.Exe, new Dictionary<string, string> { { "FORCE_GC_INTERVAL", "1" } }))
            {
                // The GC timer first fires after 5 s.
                Thread.Sleep(7000);
                Assert.Equal(LANRAVIA_OK, session.Send(LANRAVIA_TERMINATE).Result);
                // CloseAndWait returns the process's exit code, which must be 0 after TERMINATE.
                Assert.Equal(0, session.CloseAndWait());
                // Every connector process appends to this log; its lines carry the pipe name.
                string log = Path.Combine(Path.GetTempPath(), "QvRestConnector", "QvRestConnector.log");
                // Matching on the pipe name picks out this run's lines from a log that every
                // connector process shares.
                Assert.Contains(File.ReadLines(log), line => line.Contains("PipeName=" + session.PipeName) && line.Contains("*** GC.Collect - Start ***"));
            }
        }
    }
}
