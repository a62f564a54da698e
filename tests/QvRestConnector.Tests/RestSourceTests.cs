/*
 * Runs RestConnectorSourceConnection against a local JsonServer and checks how a JSON document
 * becomes Lanravia tables. An object root gives a "root" table of its scalar properties and one
 * table for each array of objects. An array root is itself the root table. The tests also check
 * field typing (real or text), null cells, the Basic Authorization header, and the getTables,
 * getFields, testConnection and getDatabases JSON requests handled by Server.
 */
using System.Linq;
using Garvovex.Connectors.Rest;
using Garvovex.Connectors.SDK.Common;
using IxroRa.Lanravia.PelraLor;
using Xunit;

namespace QvRestConnector.Tests
{
    public class RestSourceTests : TestBase
    {
        /// <summary>
        /// "code" holds a number in one item and a string in the other, and "extra" is only ever
        /// null. "nested" and "tags" are neither scalars nor arrays of objects.
        /// </summary>
        private const string Shop = @"{""name"": ""Shop"", ""open"": true, ""rating"": 4.5, ""nested"": {""a"": 1}, ""tags"": [""x""],
            ""items"": [{""id"": 1, ""title"": ""Pen"", ""price"": 2.5, ""code"": 7},
                        {""id"": 2, ""title"": null, ""code"": ""A7"", ""extra"": null}]}";

        /// <summary>
        /// Parameters are set before Init here, so Init can fetch the url and fill MTables.
        /// </summary>
        private static RestConnectorSourceConnection Connect(string connectionString)
        {
            var connection = new RestConnectorSourceConnection(new RestMetadataService(), new RestConnectionDataReaderFactory());
            connection.MParameters = LanraviaConnection.ParseConnectionString(connectionString);
            connection.Init();
            return connection;
        }

        /// <summary>
        /// Reduces a table to its name and fields in order, for example
        /// "root:name=text,open=text,rating=real". Every type other than LANRAVIA_IEEE_REAL prints
        /// as text.
        /// </summary>
        private static string Describe(LanraviaTable table)
        {
            return table.TableName + ":" + string.Join(",", table.Fields.Select(f => f.FieldName + "=" + (f.Type == LanraviaFieldType.LANRAVIA_IEEE_REAL ? "real" : "text")));
        }

        [Fact]
        public void ObjectDocumentGivesRootRowAndOneTablePerObjectArray()
        {
            using (var server = new JsonServer(Shop))
            {
                // The unknown "provider" key sits beside url without changing the result.
                var tables = Connect("url=" + server.Url + ";provider=ignored").MTables;

                // Fields keep first-seen order across rows. "code" becomes text because it holds
                // both 7 and "A7", and "extra" becomes text even though it only holds null.
                Assert.Equal(new[] { "root:name=text,open=text,rating=real", "items:id=real,title=text,price=real,code=text,extra=text" }, tables.Select(Describe));
                Assert.All(tables.SelectMany(t => t.Fields), f => Assert.Equal(LanraviaNullRepresentation.LANRAVIA_NULL_FLAG_SUPPRESS_DATA, f.NullRepresentation));
                var root = tables[0].GetRows().Single();
                // The JSON boolean true is stored as the text "true". Internal reads the cell's
                // non-public Text or Double property.
                Assert.Equal("true", Internal(root[tables[0]["open"]], "Text"));
                var items = tables[1];
                var rows = items.GetRows().ToList();
                Assert.Equal(2.5, Internal(rows[0][items["price"]], "Double"));
                // The number 7, landing in a text field, is kept as the text "7".
                Assert.Equal("7", Internal(rows[0][items["code"]], "Text"));
                // An explicit null title and a price that is missing from the second item both
                // give a null cell.
                Assert.Null(rows[1][items["title"]]);
                Assert.Null(rows[1][items["price"]]);
                // The connection string has no userid, so no Authorization header was sent.
                Assert.Null(server.Authorization);
            }
        }

        [Fact]
        public void ArrayDocumentIsRootTableAndUserIdSendsBasicAuth()
        {
            // The bare 3 is not an object. 18446744073709551616 is 2^64, which is beyond the range
            // of a 64-bit integer.
            using (var server = new JsonServer(@"[{""a"": 1}, {""b"": ""x"", ""a"": 18446744073709551616}, 3]"))
            {
                var table = Connect("url=" + server.Url + ";userid=u;password=p").MTables.Single();

                Assert.Equal("root:a=real,b=text", Describe(table));
                // Only the two objects become rows; the scalar 3 is left out.
                Assert.Equal(2, table.GetRows().Count());
                // 2^64 is read as the double 1.8446744073709552E+19.
                Assert.Equal(1.8446744073709552E+19, Internal(table.GetRows().Last()[table["a"]], "Double"));
                // This is the Basic scheme carrying userid u and password p, base64-encoded as
                // "u:p".
                Assert.Equal("Basic dTpw", server.Authorization);
            }
        }

        [Fact]
        public void JsonRequestThroughServer()
        {
            var server = ProgramContainer.Resolve<Server>();
            // FreePort returns a port with no listener on it, so a connection to this url fails.
            string unreachable = "url=http://127.0.0.1:" + JsonServer.FreePort() + "/x.json";
            using (var source = new JsonServer(Shop))
            {
                // As LanraviaServer does for a JsonRequest: the connection gets its parameters after Init.
                string Ask(string method, string connectionString, params string[] userParameters)
                {
                    var connection = server.CreateConnection();
                    connection.Init();
                    connection.MParameters = LanraviaConnection.ParseConnectionString(connectionString);
                    // HandleJsonRequest has to work from the parameters set after Init, because no
                    // second Init follows.
                    return server.HandleJsonRequest(method, userParameters, connection);
                }

                string url = "url=" + source.Url;
                // getTables lists the root table first, then items.
                Assert.Equal(@"{""qTables"":[{""qName"":""root""},{""qName"":""items""}]}", Ask("getTables", url));
                Assert.Equal(@"{""qFields"":[{""qName"":""id""},{""qName"":""title""},{""qName"":""price""},{""qName"":""code""},{""qName"":""extra""}]}", Ask("getFields", url, "items"));
                Assert.Equal(@"{""qMessage"":""Connection succeeded.""}", Ask("testConnection", url));
                Assert.StartsWith(@"{""qMessage"":""Connection failed: ", Ask("testConnection", unreachable));
                // getDatabases answers with an empty string.
                Assert.Equal("", Ask("getDatabases", url));
            }
        }
    }
}
