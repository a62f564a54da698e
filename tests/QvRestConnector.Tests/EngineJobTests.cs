using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        public readonly JsonServer Json = new JsonServer(@"{""shop"":""Corner"",""items"":[{""id"":1,""title"":""Apple"",""note"":""fresh""},{""id"":2.5,""title"":""Bread"",""note"":null}]}");
        public readonly EngineSession Session = EngineSession.Start(Exe);

        public string Connect => "url=" + Json.Url;

        public void Dispose()
        {
            Session.Dispose();
            Json.Dispose();
        }
    }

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

        private DecodedTable Execute(string query, params string[] more)
        {
            LanraviaReply reply = _connector.Session.Execute(query, more, out DecodedTable table);
            Assert.Equal(LANRAVIA_OK, reply.Result);
            Assert.True(table.Ended);
            return table;
        }

        private static string[] Rows(DecodedTable table)
        {
            return table.Rows.Select(row => string.Join(",", row.Select(DecodedTable.Format))).ToArray();
        }

        [Fact]
        public void SecondConnectIsRefusedAndDisconnectEndsTheConnection()
        {
            Assert.Equal(LANRAVIA_UNEXPECTED_COMMAND, Send(LANRAVIA_CONNECT, _connector.Connect).Result);
            Assert.Equal(LANRAVIA_OK, Send(LANRAVIA_DISCONNECT).Result);
            Assert.Equal(LANRAVIA_UNEXPECTED_COMMAND, _connector.Session.Execute("TABLES", new string[0], out _).Result);
            Assert.Equal(LANRAVIA_OK, Send(LANRAVIA_CONNECT, _connector.Connect).Result);
        }

        [Fact]
        public void TablesListsRootAndTheArrayTable()
        {
            Assert.Equal(new[] { "root,TABLE", "items,TABLE" }, Rows(Execute("TABLES")));
        }

        [Fact]
        public void ColumnsListsNamesAndTypes()
        {
            Assert.Equal(new[] { "items,id,LANRAVIA_IEEE_REAL,true,,false", "items,title,LANRAVIA_TEXT,true,,false", "items,note,LANRAVIA_TEXT,true,,false" },
                Rows(Execute("COLUMNS", "TABLE_NAME=items")));
        }

        [Fact]
        public void SelectOfChosenFieldsSendsNumberTextAndNoValue()
        {
            DecodedTable table = Execute("SELECT note, id, title FROM items");
            Assert.Equal("items", table.TableName);
            Assert.Equal(new[] { "note", "id", "title" }, table.FieldNames);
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
            Assert.Equal(result + ": " + message, reply.ErrorMessage);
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
            Assert.Equal(output, reply.OutputValues.SingleOrDefault());
        }

        [Fact]
        public void JsonRequestGetTablesOverThePipe()
        {
            LanraviaReply reply = Send(LANRAVIA_GENERIC_COMMAND, "JsonRequest", "getTables", "CUSTOM CONNECT TO \"" + _connector.Connect + "\"", "", "");
            Assert.Equal(@"{""qTables"":[{""qName"":""root""},{""qName"":""items""}]}", reply.OutputValues.Single());
            // JsonRequest leaves its own connection as the session's; start the next job afresh.
            Send(LANRAVIA_DISCONNECT);
        }

        [Fact]
        public void StandaloneWritesTheSelectedRowsToAFile()
        {
            string file = Path.GetTempFileName();
            File.Delete(file);
            var run = System.Diagnostics.Process.Start("mono", string.Format("\"{0}\" -standalone \"connectString={1}\" \"targetPath={2}\" \"query=SELECT title, note FROM items\"", ConnectorProcess.Exe, _connector.Connect, file));
            run.WaitForExit();
            Assert.Equal(0, run.ExitCode);
            using (var stream = File.OpenRead(file))
            {
                Assert.Equal(new[] { "Apple,fresh", "Bread,(null)" }, Rows(DecodedTable.Read(stream)));
            }
            File.Delete(file);
        }

        [Fact]
        public void ForceGcIntervalLogsGcLinesAndTerminateExitsWithZero()
        {
            using (var session = EngineSession.Start(ConnectorProcess.Exe, new Dictionary<string, string> { { "FORCE_GC_INTERVAL", "1" } }))
            {
                // The GC timer first fires after 5 s.
                Thread.Sleep(7000);
                Assert.Equal(LANRAVIA_OK, session.Send(LANRAVIA_TERMINATE).Result);
                Assert.Equal(0, session.CloseAndWait());
                // Every connector process appends to this log; its lines carry the pipe name.
                string log = Path.Combine(Path.GetTempPath(), "QvRestConnector", "QvRestConnector.log");
                Assert.Contains(File.ReadLines(log), line => line.Contains("PipeName=" + session.PipeName) && line.Contains("*** GC.Collect - Start ***"));
            }
        }
    }
}
