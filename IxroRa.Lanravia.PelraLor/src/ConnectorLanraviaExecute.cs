using System;
using System.Threading;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

using IxroRa.Lanravia.PelraLor.Logging;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Connector Lanravia Execute object - Executes actions from the session objects using the handlers
    /// from user connector
    /// </summary>
    public class ConnectorLanraviaExecute : IConnectorLanraviaExecute
    {
        private readonly Func<string, LanraviaConnection> connectHandler;
        private readonly Func<LanraviaConnection, string, LanraviaDataTable> getTableMetadataHandler;
        private readonly Func<LanraviaConnection, LanraviaDataTable> getTableMetadataFromDataHandler;
        private readonly Func<LanraviaConnection, BlockingCollection<object[]>, GetDataOptions, CancellationToken, WriteDataInfo> startGetDataHandler;
        private readonly Action<LanraviaConnection> disconnectHandler;
        private readonly Action<ExecuteInfo> summaryHandler;

        private ManualResetEventSlim getRowsCompleteEvent;
        private ManualResetEventSlim getDataCompleteEvent;
        private CancellationToken cancellationToken;

        /// <summary>
        /// Creates connector lanravia execute.
        /// </summary>
        /// <param name="connectHandler">The connect handler.</param>
        /// <param name="getTableMetadataHandler">The get table metadata handler.</param>
        /// <param name="startGetDataHandler">The start get data handler.</param>
        /// <param name="disconnectHandler">The disconnect handler.</param>
        /// <param name="summaryHandler">The summary handler.</param>
        /// <param name="getTableMetadataFromDataHandler">Optional handler for getting table metadata from data rows</param>
        /// <param name="cancellationToken"></param>
        /// <exception cref="ArgumentNullException"></exception>
        [ExcludeFromCodeCoverage]
        public ConnectorLanraviaExecute(Func<string, LanraviaConnection> connectHandler,
                                   Func<LanraviaConnection, string, LanraviaDataTable> getTableMetadataHandler,
                                   Func<LanraviaConnection, BlockingCollection<object[]>, GetDataOptions, CancellationToken, WriteDataInfo> startGetDataHandler,
                                   Action<LanraviaConnection> disconnectHandler,
                                   Action<ExecuteInfo> summaryHandler,
                                   Func<LanraviaConnection, LanraviaDataTable> getTableMetadataFromDataHandler,
                                   CancellationToken cancellationToken)
        {
            // summaryHandler and getTableMetadataFromDataHandler are optional, so only these four
            // are checked.
            if (connectHandler == null || getTableMetadataHandler == null || startGetDataHandler == null || disconnectHandler == null)
            {
                throw new ArgumentNullException();
            }

            this.connectHandler = connectHandler;
            this.getTableMetadataHandler = getTableMetadataHandler;
            this.startGetDataHandler = startGetDataHandler;
            this.disconnectHandler = disconnectHandler;
            this.summaryHandler = summaryHandler;
            this.getTableMetadataFromDataHandler = getTableMetadataFromDataHandler;
            this.cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Connects using the connection string
        /// </summary>
        /// <param name="connectionString">The connection string as defined by the user</param>
        /// <returns>A connection object</returns>
        public LanraviaConnection Connect(string connectionString)
        {
            return connectHandler(connectionString);
        }

        /// <summary>
        /// Gets the table metadata.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="statement">The statement.</param>
        /// <returns>returns a table definition</returns>
        public LanraviaDataTable GetTableMetadata(LanraviaConnection connection, string statement)
        {             
            return getTableMetadataHandler(connection, statement);
        }

        public LanraviaDataTable GetTableMetadata(LanraviaConnection connection)
        {
            // Calls the optional handler directly, so this throws if none was supplied.
            return getTableMetadataFromDataHandler(connection);
        }

        /// <summary>
        /// Starts ro retrieves the data rows from the source.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="options">Get data options</param>
        /// <returns></returns>
        public WriteDataInfo StartGetData(LanraviaConnection connection, BlockingCollection<object[]> sourceDataRows, GetDataOptions options)
        {
            // The handler runs with the token given at construction, and the session supplies the
            // shared row collection.
            var writeDataInfo = this.startGetDataHandler(connection, sourceDataRows, options, cancellationToken);
            // The events are kept so that EndGetData can signal the handler's producer later.
            this.getRowsCompleteEvent = writeDataInfo.GetRowsCompleteEvent;
            this.getDataCompleteEvent = writeDataInfo.GetDataCompleteEvent;

            return writeDataInfo;
        }

        /// <summary>
        /// Ends the getting rows
        /// </summary>
        public void EndGetData()
        {            
            // The event is null until StartGetData has run, so calling this earlier does nothing.
            if (getRowsCompleteEvent != null)
            {
                getRowsCompleteEvent.Set();
            }
        }

        /// <summary>
        /// Disconnects the specified connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public void Disconnect(LanraviaConnection connection)
        {
            disconnectHandler(connection);
        }

        /// <summary>
        /// Summaries the specified info.
        /// </summary>
        /// <param name="info">The info.</param>
        public void Summary(ExecuteInfo info)
        {
            // Errors from the summary handler are logged and swallowed, so reporting can never
            // fail the execution.
            try
            {
                if (summaryHandler != null)
                {
                    summaryHandler(info);
                }
            }
            catch (Exception ex)
            {
                LanraviaLogger.Error("Error thrown from Summary handler", ex);
            }
        }
    }
}
