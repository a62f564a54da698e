/*
 * Drives the connector over gRPC, as a separate process and through an in-process GrpcHost. A JSON
 * source of 450 rows is served, and Rows holds the expected decoded form of each row as
 * "id|title|price", with "-" where the title is null. GetData reads every DataChunk of a call and
 * decodes its cells. It then takes the table header from the "getdata-response-bin" response
 * header and cuts the cells into rows of that header's width. The tests cover meta info, full and
 * row-limited SELECTs, a generic command and the ResourceExhausted refusal at capacity.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Garvovex.Proto;
using Grpc.Core;
using IxroRa.Lanravia.PelraLor;
using Xunit;

namespace QvRestConnector.Tests
{
    public class GrpcJobTests : TestBase
    {
        // 450 rows make three chunks; every seventh title is null.
        private static readonly string Json = "[" + string.Join(",", Enumerable.Range(0, 450).Select(i => string.Format(CultureInfo.InvariantCulture, @"{{""id"": {0}, ""title"": {1}, ""price"": {2}}}", i, i % 7 == 0 ? "null" : @"""t" + i + @"""", i * 0.5))) + "]";
        /// <summary>
        /// For i = 7 the row is "7|-|3.5", and for i = 8 it is "8|t8|4", because 4.0 prints as "4"
        /// in the invariant culture.
        /// </summary>
        private static readonly string[] Rows = Enumerable.Range(0, 450).Select(i => string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", i, i % 7 == 0 ? "-" : "t" + i, i * 0.5)).ToArray();

        [Fact]
        public async Task GetDataMetaInfoAndGenericCommandThroughTheProgram()
        {
            int port = JsonServer.FreePort();
            // Standard output is redirected so the test can wait for the startup line.
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" -grpc port={1}", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QvRestConnector.exe"), port)) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var source = new JsonServer(Json))
            using (Process connector = Process.Start(start))
            {
                try
                {
                    // The first output line shows the server is up before any channel is opened.
                    Assert.StartsWith("Serving gRPC", connector.StandardOutput.ReadLine());
                    var channel = new Channel("127.0.0.1", port, ChannelCredentials.Insecure);
                    var client = new Connector.ConnectorClient(channel);
                    // Credentials in the connection string itself, as the connection dialog writes them.
                    var connection = new ConnectionInfo { ConnectionString = "url=" + source.Url + ";userid=u;password=p" };

                    Assert.Equal(new MetaInfo { Name = "REST connector", Version = "1.0.0", Developer = "Garvovex" }, client.GetMetaInfo(new MetaInfoRequest()));

                    var all = await GetData(client, new DataRequest { Connection = connection, Statement = "SELECT * FROM root" });
                    Assert.Equal("root: id Real, title Text, price Real", all.Item1.TableName + ": " + string.Join(", ", all.Item1.FieldInfo.Select(f => f.Name + " " + f.Attributes.Type)));
                    Assert.Equal(Rows, all.Item2);

                    // With RowLimit 250, only the first 250 of the 450 rows come back.
                    var limited = await GetData(client, new DataRequest { Connection = connection, Statement = "SELECT id, title, price FROM root", RowLimit = 250 });
                    Assert.Equal(Rows.Take(250), limited.Item2);

                    var command = new RawGenericCommand { Connection = connection, Method = "getFields", Parameters = { "root" } };
                    Assert.Equal(@"{""qFields"":[{""qName"":""id""},{""qName"":""title""},{""qName"":""price""}]}", client.ExecuteGenericCommand(command).Data);
                    await channel.ShutdownAsync();
                }
                finally
                {
                    // The test never asks the process to stop, so it is killed here if it is still
                    // running.
                    if (!connector.HasExited)
                    {
                        connector.Kill();
                    }
                }
            }
        }

        [Fact]
        public async Task GetDataRefusedAtCapacity()
        {
            // MaxActiveReloads of 1 means the one registered GetData below fills the host.
            var host = new GrpcHost(new GrpcConfigInfo { MaxActiveReloads = 1 }, ProgramContainer.Resolve<Garvovex.Connectors.SDK.Common.Server>());
            host.Start();
            var channel = new Channel("127.0.0.1", host.Port, ChannelCredentials.Insecure);
            // A reload still running holds the only place.
            host.RequestManagement.RegisterRequest(LongLivedRequestType.GetData);

            var refused = await Assert.ThrowsAsync<RpcException>(() => GetData(new Connector.ConnectorClient(channel), new DataRequest { Statement = "SELECT * FROM root" }));
            Assert.Equal(StatusCode.ResourceExhausted, refused.StatusCode);

            // Unregistering first lets ShutdownAsync complete, because shutdown waits for active
            // requests.
            host.RequestManagement.UnregisterRequest(LongLivedRequestType.GetData);
            await channel.ShutdownAsync();
            await host.ShutdownAsync();
        }

        /// <summary>
        /// Decodes the chunks as the engine does: a string code picks from the string bucket; else
        /// a number code of -2 is followed by the integer itself, one of 0 or more picks from the
        /// double bucket, and -1 is no value ("-").
        /// </summary>
        private static async Task<Tuple<GetDataResponse, string[]>> GetData(Connector.ConnectorClient client, DataRequest request)
        {
            using (var call = client.GetData(request))
            {
                var cells = new List<string>();
                while (await call.ResponseStream.MoveNext())
                {
                    DataChunk chunk = call.ResponseStream.Current;
                    // n moves through NumberCodes on its own, because one cell can use one or two
                    // number codes.
                    for (int i = 0, n = 0; i < chunk.StringCodes.Count; i++)
                    {
                        // Every cell takes one number code first, even when its string code picks
                        // a string.
                        long code = chunk.NumberCodes[n++];
                        // Examples: string code 3 gives StringBucket[3]. Otherwise a number code
                        // of -2 takes the next number code as the integer, 4 gives
                        // DoubleBucket[4], and -1 gives "-".
                        cells.Add(chunk.StringCodes[i] >= 0 ? chunk.StringBucket[chunk.StringCodes[i]] : code == -2 ? chunk.NumberCodes[n++].ToString() : code >= 0 ? chunk.DoubleBucket[(int)code].ToString(CultureInfo.InvariantCulture) : "-");
                    }
                }
                // The header is read only after the stream ends. The key ends in "-bin", which
                // gRPC treats as binary, so ValueBytes holds the serialized message.
                var header = GetDataResponse.Parser.ParseFrom((await call.ResponseHeadersAsync).First(entry => entry.Key == "getdata-response-bin").ValueBytes);
                int width = header.FieldInfo.Count;
                // Cells are cut into rows of the header's field count, so 1350 cells over 3 fields
                // make 450 rows. Integer division drops any partial row at the end.
                return Tuple.Create(header, Enumerable.Range(0, cells.Count / width).Select(row => string.Join("|", cells.Skip(row * width).Take(width))).ToArray());
            }
        }
    }
}
