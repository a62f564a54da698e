// A plain stand-in for the engine (the host program that starts connectors): calls a
// connector's gRPC Connector service and decodes the data chunks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garvovex.Proto;
using Grpc.Core;

namespace EngineStandIn
{
    internal static class GrpcMode
    {
        /// <summary>
        /// Lines: METAINFO; GETDATA connection | statement [| rowLimit]; GENERIC connection |
        /// method [| param …].
        /// </summary>
        internal static int Run(int port, string[][] lines)
        {
            var channel = new Channel("127.0.0.1", port, ChannelCredentials.Insecure);
            var client = new Connector.ConnectorClient(channel);
            foreach (string[] parts in lines)
            {
                int space = parts[0].IndexOf(' ');
                string name = space < 0 ? parts[0] : parts[0].Substring(0, space);
                string connection = space < 0 ? "" : parts[0].Substring(space + 1).Trim();
                Console.WriteLine("> " + string.Join(" | ", parts));
                try
                {
                    switch (name.ToUpperInvariant())
                    {
                        case "METAINFO":
                            MetaInfo meta = client.GetMetaInfo(new MetaInfoRequest());
                            Console.WriteLine("  name: {0}, version: {1}, developer: {2}", meta.Name, meta.Version, meta.Developer);
                            break;
                        case "GETDATA":
                            var request = new DataRequest { Connection = new ConnectionInfo { ConnectionString = connection }, Statement = parts[1] };
                            request.RowLimit = parts.Length > 2 ? long.Parse(parts[2]) : 0;
                            GetData(client, request);
                            break;
                        case "GENERIC":
                            var command = new RawGenericCommand { Connection = new ConnectionInfo { ConnectionString = connection }, Method = parts[1] };
                            command.Parameters.AddRange(parts.Skip(2));
                            Console.WriteLine("  " + client.ExecuteGenericCommand(command).Data);
                            break;
                        default:
                            Console.WriteLine("  unknown script command " + name);
                            break;
                    }
                }
                catch (RpcException ex)
                {
                    Console.WriteLine("  {0}: {1}", ex.StatusCode, ex.Status.Detail);
                }
            }
            channel.ShutdownAsync().Wait();
            return 0;
        }

        private static void GetData(Connector.ConnectorClient client, DataRequest request)
        {
            using (var call = client.GetData(request))
            {
                // A call refused before its header comes back with no headers; reading on raises its status.
                if (!call.ResponseHeadersAsync.Result.Any(e => e.Key == "getdata-response-bin")) call.ResponseStream.MoveNext(CancellationToken.None).GetAwaiter().GetResult();
                Metadata.Entry entry = call.ResponseHeadersAsync.Result.First(e => e.Key == "getdata-response-bin");
                GetDataResponse header = GetDataResponse.Parser.ParseFrom(entry.ValueBytes);
                int width = header.FieldInfo.Count;
                Console.WriteLine("  table {0}: {1}", header.TableName, string.Join(" | ", header.FieldInfo.Select(f => f.Name)));
                var cells = new List<object>();
                int rows = 0;
                while (call.ResponseStream.MoveNext(CancellationToken.None).Result)
                {
                    DataChunk chunk = call.ResponseStream.Current;
                    // numberCodes: -1 none, -2 the next entry is the integer itself, else a
                    // doubleBucket index; stringCodes: a stringBucket index or -1.
                    for (int i = 0, j = 0; i < chunk.StringCodes.Count; i++)
                    {
                        long code = chunk.NumberCodes[j++];
                        object number = code == -2 ? chunk.NumberCodes[j++] : code >= 0 ? (object)chunk.DoubleBucket[(int)code] : null;
                        int text = chunk.StringCodes[i];
                        cells.Add(text >= 0 ? chunk.StringBucket[text] : number);
                        if (cells.Count == width)
                        {
                            Console.WriteLine("    " + string.Join(" | ", cells.Select(DecodedTable.Format)));
                            cells.Clear();
                            rows++;
                        }
                    }
                }
                Console.WriteLine("  ({0} rows)", rows);
            }
        }
    }
}
