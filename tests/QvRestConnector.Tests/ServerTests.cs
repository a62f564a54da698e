using System.Collections.Generic;
using System.Linq;
using Garvovex.Connectors.Rest;
using Garvovex.Connectors.Rest.Services;
using Garvovex.Connectors.SDK.Common;
using IxroRa.Lanravia.PelraLor;
using Xunit;

namespace QvRestConnector.Tests
{
    public class ServerTests : TestBase
    {
        /// <summary>
        /// Arguments are split on '|'. "0" gives Lanravia mode with the next argument as pipe name.
        /// "-standalone" takes only key=value pairs and no pipe name, and a value may itself
        /// contain '=', as in connectString. With "-GRPC" the argument without '=' becomes the pipe
        /// name.
        /// </summary>
        [Theory]
        [InlineData("0|pipe1", ExecutionMode.Lanravia, "pipe1", "", null)]
        [InlineData("-standalone|connectString=url=http://h/x?a=1|targetPath=/t|query=SELECT * FROM root", ExecutionMode.Standalone, null, "connectString", "url=http://h/x?a=1")]
        [InlineData("-GRPC|port=5000|extra", ExecutionMode.Grpc, "extra", "port", "5000")]
        public void ModePipeNameAndArguments(string commandLine, ExecutionMode mode, string pipeName, string key, string value)
        {
            string[] args = commandLine.Split('|');
            Dictionary<string, string> additionalArgs;

            Assert.Equal(mode, Server.GetExecutionInfo(args, out additionalArgs));
            Assert.Equal(pipeName, Server.GetPipeName(args));
            // A missing key reads as null, so the first row, with key "", asserts that no matching
            // argument was collected.
            Assert.Equal(value, additionalArgs.TryGetValue(key, out string found) ? found : null);
        }

        [Fact]
        public void EditDialogsAnswerCancelUnderTheStandIn()
        {
            var server = ProgramContainer.Resolve<Server>();
            using (var source = new JsonServer(@"{""items"": [{""id"": 1}]}"))
            {
                var connection = server.CreateConnection();
                connection.MParameters = LanraviaConnection.ParseConnectionString("url=" + source.Url);
                connection.Init();

                Assert.Null(server.CreateConnectionString());
                Assert.Null(server.CreateSelectStatement(connection));
                Assert.Equal("Select REST data", server.CustomCaption);
            }
        }

        [Fact]
        public void ConnectionStringIsReadBackByTheConnectParser()
        {
            // Create takes the url, user id and password, in that order.
            string text = new RestConnectionPropertiesFactory().Create("http://127.0.0.1:1/x.json?a=b", "u", "p");
            var parameters = LanraviaConnection.ParseConnectionString(text);

            // The url's '?' and '=' survive the round trip intact.
            Assert.Equal("http://127.0.0.1:1/x.json?a=b", parameters["url"]);
            Assert.Equal("u", parameters["userid"]);
            Assert.Equal("p", parameters["password"]);
        }

        /// <summary>
        /// A subset of fields is listed in the chosen order, while choosing all three fields
        /// collapses to SELECT *.
        /// </summary>
        [Theory]
        [InlineData("id,price", "SELECT id, price FROM items")]
        [InlineData("id,title,price", "SELECT * FROM items")]
        public void SelectIsReadBackByExtractQuery(string chosen, string expected)
        {
            var table = new LanraviaTable { TableName = "items", Fields = new[] { "id", "title", "price" }.Select(n => new LanraviaField { FieldName = n }).ToArray() };
            // Null services are enough because only ExtractQuery and MTables are used.
            var connection = new RestConnectorSourceConnection(null, null);
            connection.MTables.Add(table);
            var fields = chosen.Split(',').Select(n => table[n]).ToArray();

            string query = new RestQueryBuilderService().BuildSelect(table, fields);
            // ExtractQuery resolves the names against MTables, and the parsed query's non-public
            // Fields property is read through Internal.
            var selected = (LanraviaField[])Internal(connection.ExtractQuery(query, connection.MTables, EngineCallContext.UnavailableEngineCallContext), "Fields");

            Assert.Equal(expected, query);
            // The fields that come back must equal the table's own LanraviaField objects, in the
            // same order.
            Assert.Equal(fields, selected);
        }
    }
}
