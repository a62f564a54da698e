/*
 * Exposes a LanraviaServer over gRPC. GetData streams a query's rows, GetMetaInfo returns fixed
 * metadata, and ExecuteGenericCommand passes a JSON method call to the server. GetData builds a
 * ConnectorLanraviaExecute from lambdas that lead back into Connect, ExtractQuery, StartRows and
 * the logger, and it sends the table header as binary response metadata before any rows. StartRows
 * fills a bounded BlockingCollection on a pool thread while GetData consumes it, gathering rows
 * into batches of RowsPerChunk that Encode turns into DataChunks. Producer and consumer share the
 * collection, a linked cancellation token and the connection's Exception property, through which a
 * producer failure reaches GetData once the collection is drained.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvovex.Proto;
using Google.Protobuf;
using Grpc.Core;
using IxroRa.Lanravia.PelraLor.Logging;
using ProtoFieldAttrType = Garvovex.Proto.FieldAttrType;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Serves the Connector service from a LanraviaServer: GetData runs the same connection,
    /// ExtractQuery and GetRows that a pipe EXECUTE runs, but sends the rows as DataChunks.
    /// </summary>
    internal class ConnectorGrpcService : Connector.ConnectorBase
    {
        /// <summary>
        /// Rows per DataChunk. It also sets the collection's bound (twice this) and the working
        /// set's size (this times the field count).
        /// </summary>
        private const int RowsPerChunk = 200;
        private readonly LanraviaServer _server;
        private readonly MetaInfo _metaInfo;
        private readonly RequestManagementService _requests;

        public ConnectorGrpcService(LanraviaServer server, MetaInfo metaInfo, RequestManagementService requests)
        {
            _server = server;
            // A null metaInfo becomes an empty MetaInfo, so GetMetaInfo never returns null.
            _metaInfo = metaInfo ?? new MetaInfo();
            _requests = requests;
        }

        public override async Task GetData(DataRequest request, IServerStreamWriter<DataChunk> responseStream, ServerCallContext context)
        {
            // Checked before registering, so a refused call never counts toward the limit and
            // needs no matching unregister.
            if (_requests.AtCapacity)
            {
                throw new RpcException(new Status(StatusCode.ResourceExhausted, "Too many active reloads."));
            }
            _requests.RegisterRequest(LongLivedRequestType.GetData);
            // Built from the request headers; the summary lambda logs with it when execute.Summary
            // is called in finally.
            var callContext = EngineCallContextFactory.Create(context);
            // Cancelled when the call ends, so a producer blocked on a full collection stops too.
            var producerCancel = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken);
            // The "o" round-trip format keeps the full UTC timestamp for the summary.
            var info = new ExecuteInfo { StartTimeString = DateTime.UtcNow.ToStringInvariant("o") };
            LanraviaDataTable table = null;
            // The row lambda captures the variable table rather than its current null value, so it
            // sees the table that GetTableMetadata assigns before StartGetData calls it.
            var execute = new ConnectorLanraviaExecute(
                connectionString => Connect(connectionString),
                (connection, statement) => connection.ExtractQuery(statement, connection.MTables, callContext),
                (connection, rows, options, token) => StartRows(connection, table, rows, options, token),
                connection => connection.Dispose(),
                executeInfo => LanraviaLogger.Info("GetData summary", callContext, AdditionalInfoHelper.GetReloadSummaryInfo(executeInfo)),
                null,
                producerCancel.Token);
            LanraviaConnection lanraviaConnection = null;
            try
            {
                info.State = ExecuteState.IntializeConnection;
                ConnectionInfo connectionInfo = request.Connection ?? new ConnectionInfo();
                // When a user is given, UserId and Password pairs are appended after the
                // connection string; with an empty User only the connection string is passed.
                lanraviaConnection = execute.Connect(connectionInfo.ConnectionString + (string.IsNullOrEmpty(connectionInfo.User) ? "" : ";UserId=" + connectionInfo.User + ";Password=" + connectionInfo.Password + ";"));
                info.State = ExecuteState.GettingTableHeaders;
                table = execute.GetTableMetadata(lanraviaConnection, request.Statement);
                LanraviaField[] fields = table.Fields;
                info.ColumnCount = fields.Length;
                info.State = ExecuteState.SendingTableHeaders;
                var header = new GetDataResponse { TableName = table.TableName };
                // Field info is added in field order, which is also the order of the values in
                // every row that StartRows produces.
                header.FieldInfo.Add(fields.Select(field => new FieldInfo { Name = field.FieldName, Attributes = Attributes(field) }));
                // The key ends in "-bin", so gRPC carries the serialized header as binary metadata
                // and the client has the table name and field attributes before the first chunk.
                await context.WriteResponseHeadersAsync(new Metadata { { "getdata-response-bin", header.ToByteArray() } });
                info.State = ExecuteState.TableHeadersSent;

                info.State = ExecuteState.GettingRows;
                // Bounded at 400 rows: the producer blocks once two chunks' worth are waiting, so
                // memory stays flat when the client reads slowly.
                var rows = new BlockingCollection<object[]>(RowsPerChunk * 2);
                // A RowLimit of zero or less becomes -1, which StartRows treats as no limit.
                execute.StartGetData(lanraviaConnection, rows, new GetDataOptions { RowLimit = request.RowLimit > 0 ? request.RowLimit : -1 });
                var workingSet = new DataChunkWorkingSet();
                // Sized for one full chunk, for example 200 × 5 = 1000 values for five fields.
                workingSet.Init(RowsPerChunk * fields.Length);
                var batch = new RowBatch(RowsPerChunk);
                // The loop ends when the producer calls CompleteAdding, whether it succeeded or
                // failed; a cancelled call throws OperationCanceledException here instead and
                // leaves through the catch.
                foreach (object[] row in rows.GetConsumingEnumerable(context.CancellationToken))
                {
                    batch.Rows.Add(row);
                    // Encode empties the batch, so the count starts again from zero after each
                    // full chunk.
                    if (batch.Rows.Count == RowsPerChunk)
                    {
                        await responseStream.WriteAsync(Encode(batch, fields, ref workingSet, info));
                    }
                }
                execute.EndGetData();
                // The producer hands its own failure over through the connection.
                if (lanraviaConnection.Exception != null)
                {
                    throw lanraviaConnection.Exception;
                }
                // Reached only when the producer did not fail, so a failed read never sends its
                // last partial chunk; 450 rows give chunks of 200, 200 and 50.
                if (batch.Rows.Count > 0)
                {
                    await responseStream.WriteAsync(Encode(batch, fields, ref workingSet, info));
                }
                info.State = ExecuteState.Complete;
                info.Result = ExecuteResult.Success;
            }
            catch (Exception ex)
            {
                info.Result = ExecuteResult.Error;
                info.Error = ex.Message;
                // info already holds the error for the summary written in finally; ToRpcException
                // picks the status code.
                throw ToRpcException(ex);
            }
            finally
            {
                // Stops a producer that is still blocked on a full collection, for instance after
                // a WriteAsync failed, before the connection is disconnected.
                producerCancel.Cancel();
                info.EndTimeString = DateTime.UtcNow.ToStringInvariant("o");
                if (lanraviaConnection != null)
                {
                    // Skipped when Connect itself threw, since there is then no connection to
                    // close.
                    execute.Disconnect(lanraviaConnection);
                }
                execute.Summary(info);
                // Runs on success and on failure alike, pairing with the RegisterRequest above.
                _requests.UnregisterRequest(LongLivedRequestType.GetData);
            }
        }

        public override Task<MetaInfo> GetMetaInfo(MetaInfoRequest request, ServerCallContext context)
        {
            // Every call returns the same instance.
            return Task.FromResult(_metaInfo);
        }

        /// <summary>
        /// Runs like a pipe JsonRequest: the connection is only initialised, and its parameters are
        /// set afterwards from the connection string and credentials.
        /// </summary>
        public override Task<GenericCommandResponse> ExecuteGenericCommand(RawGenericCommand request, ServerCallContext context)
        {
            ConnectionInfo connectionInfo = request.Connection ?? new ConnectionInfo();
            // Created outside the try, so the finally block always has a connection to dispose.
            LanraviaConnection connection = _server.CreateConnection();
            try
            {
                connection.Init();
                connection.MParameters = LanraviaConnection.ParseConnectionString(connectionInfo.ConnectionString + (string.IsNullOrEmpty(connectionInfo.User) ? "" : ";UserId=" + connectionInfo.User + ";Password=" + connectionInfo.Password + ";"));
                // HandleJsonRequest runs to completion before the Task is returned, so the finally
                // block disposes the connection only after the response data exists.
                return Task.FromResult(new GenericCommandResponse { Data = _server.HandleJsonRequest(request.Method, request.Parameters.ToArray(), connection) });
            }
            catch (Exception ex)
            {
                throw ToRpcException(ex);
            }
            finally
            {
                connection.Dispose();
            }
        }

        private LanraviaConnection Connect(string connectionString)
        {
            LanraviaConnection connection = _server.CreateConnection();
            // Default options leave AllowPrompt false.
            connection.Connect(connectionString, new LanraviaConnectOptions(), _server);
            return connection;
        }

        /// <summary>
        /// Puts the table's rows, in the selected field order, into the collection on a pool
        /// thread, stopping at the row limit.
        /// </summary>
        private static WriteDataInfo StartRows(LanraviaConnection connection, LanraviaDataTable table, BlockingCollection<object[]> rows, GetDataOptions options, CancellationToken token)
        {
            // The token is the linked one from GetData, so both the end of the call and GetData's
            // finally block stop this producer.
            var writeDataInfo = new WriteDataInfo { Token = token, RowCollection = rows, GetRowsCompleteEvent = new ManualResetEventSlim(), GetDataCompleteEvent = new ManualResetEventSlim() };
            LanraviaField[] fields = table.Fields;
            Task.Run(() =>
            {
                try
                {
                    long count = 0;
                    foreach (LanraviaDataRow row in table.GetRows())
                    {
                        // count is compared before it is incremented: with RowLimit 3, rows are
                        // added at counts 0, 1 and 2, and the fourth pass breaks at count 3. A
                        // limit of zero or less skips the check.
                        if (options.RowLimit > 0 && count++ == options.RowLimit)
                        {
                            break;
                        }
                        // Values are taken in the order of table.Fields, so index i in Encode
                        // matches fields[i]. When the token is cancelled, Add throws
                        // OperationCanceledException, which the catch stores like any other
                        // failure.
                        rows.Add(fields.Select(field => (object)row[field]).ToArray(), token);
                    }
                }
                catch (Exception ex)
                {
                    // Not rethrown here; GetData reads it after the collection is drained.
                    connection.Exception = ex;
                }
                finally
                {
                    // In finally so that the consumer's loop always ends, even when reading rows
                    // throws.
                    rows.CompleteAdding();
                    writeDataInfo.GetDataCompleteEvent.Set();
                }
            });
            return writeDataInfo;
        }

        /// <summary>
        /// Encodes the batch into one chunk and empties it: text goes to the string bucket, reals
        /// to the double bucket, integers inline in the number codes, and a missing value is
        /// (-1, -1). The working set is a struct, so it is passed by ref to keep its counters.
        /// </summary>
        private static DataChunk Encode(RowBatch batch, LanraviaField[] fields, ref DataChunkWorkingSet workingSet, ExecuteInfo info)
        {
            var chunk = new DataChunk();
            // New for each chunk, so bucket indexes are local to one chunk and a repeated value is
            // stored only once within it.
            var strings = new Dictionary<string, int>();
            var doubles = new Dictionary<double, int>();
            // Clears the counters left by the previous chunk, since the same working set is reused
            // across chunks.
            workingSet.Reset(RowsPerChunk * fields.Length);
            foreach (object[] row in batch.Rows)
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    var value = (LanraviaDataValue)row[i];
                    // A null value, whatever the field type, is written as (-1, -1).
                    if (value == null)
                    {
                        workingSet.AddCodeIndex(-1, -1);
                        continue;
                    }
                    switch (fields[i].Type)
                    {
                        case LanraviaFieldType.LANRAVIA_IEEE_REAL:
                            // A real goes in as a double bucket index, with -1 as its string
                            // index.
                            workingSet.AddCodeIndex(-1, BucketIndex(doubles, chunk.DoubleBucket, value.Double));
                            break;
                        // Every signed integer width goes through AddIntValue rather than a
                        // bucket.
                        case LanraviaFieldType.LANRAVIA_SIGNED_INTEGER:
                            workingSet.AddIntValue(value.Integer);
                            break;
                        case LanraviaFieldType.LANRAVIA_SIGNED_LONG:
                            workingSet.AddIntValue(value.Long);
                            break;
                        case LanraviaFieldType.LANRAVIA_SIGNED_SHORT:
                            workingSet.AddIntValue(value.Short);
                            break;
                        case LanraviaFieldType.LANRAVIA_SIGNED_BYTE:
                            workingSet.AddIntValue(value.SByte);
                            break;
                        default:
                            // Dates sent as text use the same sortable form as the pipe's data stream,
                            // and null text is empty text there too.
                            string text = fields[i].FieldFormat.Type == FieldAttrType.DATE ? value.DateTime.ToString("s", CultureInfo.InvariantCulture) : value.Text ?? "";
                            workingSet.AddCodeIndex(BucketIndex(strings, chunk.StringBucket, text), -1);
                            break;
                    }
                }
            }
            workingSet.Trim();
            chunk.StringCodes.Add(workingSet.StringCodes);
            chunk.NumberCodes.Add(workingSet.NumberCodes);
            // Progress grows as each chunk is encoded, so a failed call still reports the rows
            // that were already sent.
            info.Progress.RowsRead += (ulong)batch.Rows.Count;
            // Emptied here, so the caller can keep filling the same batch.
            batch.Rows.Clear();
            return chunk;
        }

        private static int BucketIndex<T>(Dictionary<T, int> indexes, IList<T> bucket, T value)
        {
            int index;
            // Adding "a", "b" and then "a" gives the bucket ["a", "b"] and the indexes 0, 1, 0;
            // the dictionary avoids searching the bucket for each value.
            if (!indexes.TryGetValue(value, out index))
            {
                index = bucket.Count;
                indexes.Add(value, index);
                bucket.Add(value);
            }
            return index;
        }

        /// <summary>
        /// Uses the field's format, and its type when the format says nothing. ASCII is the
        /// format's name for text; the other format names match the proto's.
        /// </summary>
        private static FieldAttributes Attributes(LanraviaField field)
        {
            ProtoFieldAttrType type;
            if (field.FieldFormat.Type == FieldAttrType.ASCII)
            {
                type = ProtoFieldAttrType.Text;
            }
            else if (field.FieldFormat.Type == FieldAttrType.UNKNOWN || !Enum.TryParse(field.FieldFormat.Type.ToString(), true, out type))
            {
                type = field.Type == LanraviaFieldType.LANRAVIA_TEXT ? ProtoFieldAttrType.Text : field.Type == LanraviaFieldType.LANRAVIA_IEEE_REAL ? ProtoFieldAttrType.Real : ProtoFieldAttrType.Integer;
            }
            // nDec is copied whichever branch chose the type.
            return new FieldAttributes { Type = type, NDec = field.FieldFormat.nDec };
        }

        /// <summary>
        /// A query naming an unknown table or field gives NotFound, any other rejected query
        /// InvalidArgument; other failures keep their message as Internal.
        /// </summary>
        private static RpcException ToRpcException(Exception ex)
        {
            var replyException = ex as LanraviaPleaseSendReplyException;
            // An RpcException already has a status, so it passes through unchanged.
            if (ex is RpcException)
            {
                return (RpcException)ex;
            }
            if (replyException == null)
            {
                return new RpcException(new Status(StatusCode.Internal, ex.Message));
            }
            LanraviaResult result = replyException.LanraviaReply.Result;
            // Only these two results give NotFound; any other reply result gives InvalidArgument.
            bool notFound = result == LanraviaResult.LANRAVIA_TABLE_NOT_FOUND || result == LanraviaResult.LANRAVIA_FIELD_NOT_FOUND;
            return new RpcException(new Status(notFound ? StatusCode.NotFound : StatusCode.InvalidArgument, ex.Message));
        }
    }
}
