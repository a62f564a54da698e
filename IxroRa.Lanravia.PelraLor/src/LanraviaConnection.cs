/*
 * Serves a data engine's requests over a data pipe. Connect parses a semicolon-separated
 * connection string into MParameters and then calls the subclass Init; Execute then dispatches
 * each query. A query starting with TABLES or COLUMNS gets a fixed header plus one record per
 * table or per field. Any other query is parsed as SELECT fields FROM table against MTables: its
 * header is written synchronously and its rows are written on an asynchronous delegate that closes
 * the pipe when it finishes. Each row is preceded by a record separator byte, and the last row is
 * followed by a file separator byte. Recycle clears per-call state so the same instance can serve
 * a later Connect.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using IxroRa.Lanravia.PelraLor.Logging;

#endregion


namespace IxroRa.Lanravia.PelraLor
{
	public abstract class LanraviaConnection : IDisposable
	{
		/// <summary>
		/// Set by Connect; AllowPrompt reads it, so using AllowPrompt before Connect dereferences
		/// null.
		/// </summary>
		internal LanraviaConnectOptions _mOptions;
		/// <summary>
		/// Becomes true only after Init returns without throwing; Dispose sets it back to false.
		/// </summary>
		private bool _mConnected;
		private Exception _exception;
		/// <summary>
		/// Connect clears this flag; while it is true, the Exception setter logs and drops non-null
		/// values.
		/// </summary>
		protected bool recycled;

		/// <summary>
		/// Stays null unless a subclass assigns it; Recycle resets it so later waiters block again.
		/// </summary>
		protected ManualResetEventSlim getHeadersReadyEvent = null;
		internal static readonly Encoding StdEncoding = Encoding.UTF8;

		/// <summary>
		/// Tables this connection can serve; ExtractQuery, the TABLES listing and the COLUMNS
		/// listing all search this list, and Recycle empties it.
		/// </summary>
		public List<LanraviaTable> MTables = new List<LanraviaTable>();
		/// <summary>
		/// Keys compare case-insensitively, so "host" and "Host" name the same parameter; each
		/// Connect replaces the dictionary.
		/// </summary>
		public Dictionary<string, string> MParameters;

		/// <summary>
		/// The record separator used when writing data stream
		/// </summary>
		private const byte RecordSeparator = 0x1E;

		/// <summary>
		/// The file separator, used to mark end of a table data stream
		/// </summary>
		private const byte FileSeparator = 0x1C;

		/// <summary>
		/// Called by Connect after MParameters and _mOptions are assigned, so an override can read
		/// both; if it throws, the connection stays unconnected and the exception propagates.
		/// </summary>
		public abstract void Init();

		public EngineCallContext CallContext { get; set; }

		public ExecuteInfo ExecuteInfo { get; set; }

		protected LanraviaConnection()
		{
		}

		internal void Connect( string connectionString, LanraviaConnectOptions options, LanraviaServer lanraviaServer )
		{
			try
			{
				// Cleared first so the Exception setter accepts values again for this session.
				recycled = false;
				// Passes the virtual instance hook, so a subclass controls how duplicates are
				// handled; with the base hook, a repeated name throws.
				MParameters = ParseConnectionString( connectionString, AddParameterDelegate );
				_mOptions = options;
				Init();

				_mConnected = true;
			}
			catch ( Exception )
			{
				_mConnected = false;
				throw;
			}
		}

		internal bool AllowPrompt
		{
			get { return _mOptions.AllowPrompt; }
		}

		public ManualResetEventSlim TableHeadersReadyEvent
		{
			get { return this.getHeadersReadyEvent; }
		}

		public Exception Exception
		{
			get
			{
				return _exception;
			}
			set
			{
				// Null is always stored, which lets Recycle clear the error even while recycled is
				// true.
				if (value != null && recycled)
				{
					LanraviaLogger.Warn("Ignoring exception attempted to be set on recycled connection: " + value.Message + ".");
					return;
				}

				_exception = value;
			}
		}

		/// <summary>
		/// Only resets the connected flag; tables, parameters and pipes are left as they are.
		/// </summary>
		public void Dispose()
		{
			if ( _mConnected )
			{
				_mConnected = false;
			}
		}

		internal virtual void Recycle()
		{
			Dispose();
			CallContext = null;
			ExecuteInfo = null;
			// Assigning null passes the setter even on a recycled connection.
			Exception = null;

			// MParameters is null if Connect never ran.
			if ( MParameters != null )
				MParameters.Clear();

			MTables.Clear();

			if (getHeadersReadyEvent != null)
			    getHeadersReadyEvent.Reset();
		}

	    private static Dictionary<string, string> ParseTableName(string connectionString)
		{
			Dictionary<string, string> parameters =
				new Dictionary<string, string>( StringComparer.InvariantCultureIgnoreCase );
			if ( !string.IsNullOrWhiteSpace( connectionString ) )
			{
				int index = connectionString.IndexOf( '=' );
				if ( index == -1 )
				{
					string message = string.Format( "Unexpected format for columns list request: {0}", connectionString );
					LanraviaLogger.Error( string.Format( "ParseTableName() - {0}", message ), null );
					throw new Exception( message );
				}
				else
				{
					var name = connectionString.Substring(0, index);
					var value = connectionString.Substring( index + 1, ( connectionString.Length - index - 2 ) );

					parameters[name] = value;
				}
			}

			return parameters;
		}

		/// <summary>
		/// Splits on ';', skips blank segments and splits each remaining segment at its first '='
		/// only. For example, "Host = a ; Q=x=y;;" yields Host→"a" and Q→"x=y". A segment with no
		/// '=' throws. Names that repeat, ignoring case, throw as well.
		/// </summary>
		public static Dictionary<string, string> ParseConnectionString( string connectionString,
			Action<Dictionary<string, string>, string, string> addParameterDelegate = null )
		{
			Dictionary<string, string> parameters =
				new Dictionary<string, string>( StringComparer.InvariantCultureIgnoreCase );
			if ( !string.IsNullOrWhiteSpace( connectionString ) )
			{
				// "The LANRAVIA interface does not place any syntax restriction on the connection string."
				string[] assignments = connectionString.Split( ';' );

				foreach ( string assignment in assignments )
				{
					string trimAssignment = assignment.Trim();
					if ( string.IsNullOrEmpty( trimAssignment ) )
						continue;
					int index = trimAssignment.IndexOf( '=' );
					string name;
					string value;
					if ( index >= 0 )
					{
						// Trims only next to the '=', so "Host = a" gives name "Host" and value
						// "a".
						name = trimAssignment.Substring( 0, index ).TrimEnd();
						value = trimAssignment.Substring( index + 1 ).TrimStart();
					}
					else
					{
						string message = string.Format( "Parameter \"{0}\" has no value, or misplaced semicolon.", trimAssignment );
						LanraviaLogger.Error( string.Format( "ParseConnectionString() - {0}", message ), null );
						throw new Exception( message );
					}

					try
					{
						if (addParameterDelegate != null)
						{
							addParameterDelegate(parameters, name, value);
						}
						else
						{
							DefaultAddParameter(parameters, name, value);
						}
					}
					catch ( ArgumentException exception )
					{
						string message = string.Format( "Parameter \"{0}\" specified more than once.", name );
						LanraviaLogger.Error( string.Format( "ParseConnectionString() - {0}", message ), null );
						throw new Exception( message, exception );
					}
				}
			}
			return parameters;
		}

		/// <summary>
		/// Instance hook used by Connect and by COLUMNS parameter parsing; Dictionary.Add throws on
		/// a repeated name.
		/// </summary>
		protected virtual void AddParameterDelegate(Dictionary<string, string> parameterDictionary, string parameterName, string parameterValue)
		{
			parameterDictionary.Add(parameterName, parameterValue);
		}

		/// <summary>
		/// Used by the static parser when no delegate is supplied.
		/// </summary>
		private static void DefaultAddParameter(Dictionary<string, string> parameterDictionary, string parameterName, string parameterValue)
		{
			parameterDictionary.Add(parameterName, parameterValue);
		}

		/// <summary>
		/// Returns -1 for TABLES, COLUMNS and non-streamed tables. For a streamed table it returns
		/// the value from GetDataStreamSize, or 0 when that lookup threw. Rows are written
		/// asynchronously, so the method can return before any row is sent.
		/// </summary>
		internal long Execute(string query, string dataPipeName, string extraParameters, Action<Exception> onError, Action clearMExecuteError, 
			// Note: ConnectionString and ClearBuffer are not safe to use as a connection might be recycled whilst execution.
			EngineCallContext engineCallContext
			)
		{
			// Clears any earlier error before this query starts.
			clearMExecuteError();

			DataPipe dataPipe = DataPipe.Connect( this, dataPipeName );
			// This stream is used only for the synchronous table header; the background writer
			// fetches the stream again.
			Stream pipeStream = dataPipe.GetStream( engineCallContext );

			long streamDataSize = -1;
    
			try
			{
				// This is a case-insensitive prefix match, so "tables" and "TABLESX" both take
				// this branch.
				if ( query.StartsWith( "TABLES", StringComparison.InvariantCultureIgnoreCase ) )
				{
					TransmitTablesList( dataPipe, engineCallContext );
					return streamDataSize;
				}

				if ( query.StartsWith( "COLUMNS", StringComparison.InvariantCultureIgnoreCase ) )
				{
					// A null extraParameters parses to an empty dictionary.
					Dictionary<string, string> parameterDictionary = ParseConnectionString(extraParameters ?? "", AddParameterDelegate);
					TransmitColumnsList( dataPipe, parameterDictionary, onError, engineCallContext );
					return streamDataSize;
				}
    
				// Throws LanraviaPleaseSendReplyException on a syntax error or an unknown table or
				// field; the catch below closes the pipe and rethrows.
				LanraviaDataTable lanraviaDataTable = ExtractQuery( query, MTables, engineCallContext );
				bool isStreamed = lanraviaDataTable is LanraviaStreamingDataTable;
				// Streamed tables get no header written here.
				if ( lanraviaDataTable != null && !isStreamed )
				{
					TransmitTableHeader( lanraviaDataTable, pipeStream );
				}
    
				// The delegate instance is passed as AsyncState so InternalExecuteCallback can
				// call EndInvoke on it.
				InternalExecuteDelegate action = InternalExecute;
				string errMsg = null;
				if(isStreamed) {
					try
					{
						streamDataSize = GetDataStreamSize(lanraviaDataTable as LanraviaStreamingDataTable, engineCallContext);
					}
					catch (Exception e)
					{
						errMsg = e.Message;
						streamDataSize = 0;
						LanraviaLogger.Error("Error retrieving data stream size", engineCallContext, e);
						onError(new ApplicationException(e.Message, e));
					}
				}
				// When the stream size lookup failed the error is already reported, no rows are
				// sent and the data pipe is closed; the return value is then 0.
				if (errMsg == null)
				{
					// InternalExecute closes the pipe itself, so this path must not dispose it.
					action.BeginInvoke(dataPipe, lanraviaDataTable, onError, clearMExecuteError, engineCallContext, InternalExecuteCallback, action);
				}
				else
				{
					dataPipe.Dispose();
				}
			}
			catch ( Exception )
			{
				// A call that throws closes the data pipe, so the engine is not left waiting on it.
				dataPipe.Dispose();
				throw;
			}
			return streamDataSize;
		}

		/// <summary>
		/// Overriden on child classes to force streaming output of the data rows.
		/// </summary>
		/// <param name="table">The requested table at hand</param>
		/// <param name="engineCallContext">The current engines call context</param>
		/// <returns>A non negative number indicating decoded data size, or negative number to indicate unknown data size.</returns>
		protected virtual long GetDataStreamSize(LanraviaStreamingDataTable table, EngineCallContext engineCallContext)
		{
			// -1 means the size is unknown.
			return -1;
		}

		/// <summary>
		/// Overriden on child classes to force streaming output of the data rows.
		/// </summary>
		/// <param name="table">The table that the engine requested</param>
		/// <param name="pipeStream">The stream that the engine is expecting the data rows on</param>
		/// <param name="engineCallContext">The engines current call context</param>
		protected virtual void WriteStreamDatatoStream(LanraviaStreamingDataTable table, Stream pipeStream, EngineCallContext engineCallContext)
		{
			// A streamed table needs this override; the exception raised here reaches onError
			// through InternalExecute.
			throw new NotImplementedException("The method WriteStreamDatatoStream must be implemented to stream data.");
		}

		/// <summary>
		/// Parses the specified query and stores them in a LanraviaDataTable, to make field selection available on the structure.
		/// </summary>
		/// <param name="query">The query, must begin with: SELECT FROM</param>
		/// <param name="tables">the tables to test against the query</param>
		/// <param name="engineCallContext"></param>
		/// <returns></returns>
		public virtual LanraviaDataTable ExtractQuery( string query, List<LanraviaTable> tables, EngineCallContext engineCallContext)
		{
			LanraviaLogger.Info("Internal ExtractQuery", engineCallContext);
			Match queryMatch = Regex.Match( Regex.Replace( query, @"[\r\n]", " " ),
				@"SELECT\s+(?<fields>.+)\s+FROM\s+(?<table>\w+)$",
				RegexOptions.IgnoreCase );

			if ( !queryMatch.Success )
			{
				LanraviaLogger.Error(String.Format("ExtractQueryAndTransmitTableHeader() - LanraviaPleaseSendReplyException({0}, \"Invalid query: {1}\")", LanraviaResult.LANRAVIA_SYNTAX_ERROR, query), engineCallContext);
                throw new LanraviaPleaseSendReplyException( LanraviaResult.LANRAVIA_SYNTAX_ERROR, string.Format( "Invalid query: {0}", query ) );
			}

			string tableName = queryMatch.Groups[ "table" ].Value;
			LanraviaTable originTable = FindTable( tableName, tables );

			if ( originTable == null )
            {
                LanraviaLogger.Error(String.Format("ExtractQueryAndTransmitTableHeader() - LanraviaPleaseSendReplyException({0}, \"Table not found: {1}\")", LanraviaResult.LANRAVIA_TABLE_NOT_FOUND, tableName), engineCallContext);
                throw new LanraviaPleaseSendReplyException( LanraviaResult.LANRAVIA_TABLE_NOT_FOUND, string.Format( "Table not found: {0}", tableName ) );
			}

			var dataTable = new LanraviaDataTable( originTable );
			string fieldsPart = queryMatch.Groups[ "fields" ].Value;
			if ( fieldsPart.Trim() != "*" )
			{
				// An actual selection was found
				List<LanraviaField> selectedFields = new List<LanraviaField>();
				foreach ( string fieldName in fieldsPart.Split( ',' ) )
				{
					// Names are trimmed, so "a , b" finds "a" and "b".
					LanraviaField lanraviaField = originTable[ fieldName.Trim() ];
					if ( lanraviaField == null )
                    {
                        LanraviaLogger.Error(String.Format("ExtractQueryAndTransmitTableHeader() - LanraviaPleaseSendReplyException({0}, \"Field not found: {1}\")", LanraviaResult.LANRAVIA_FIELD_NOT_FOUND, fieldName.Trim()), engineCallContext);
                        throw new LanraviaPleaseSendReplyException( LanraviaResult.LANRAVIA_FIELD_NOT_FOUND, string.Format( "Field not found: {0}", fieldName.Trim() ) );
					}
					selectedFields.Add( lanraviaField );
				}
				// The selection order becomes the column order in both the header and the rows.
				dataTable.Select( selectedFields.ToArray() );
			}

			return dataTable;
		}

		/// <summary>
		/// Describes only the selected fields, as version 1.0, and follows them with one zero byte,
		/// as the TABLES and COLUMNS headers also do. The flush lets the engine read the header
		/// before any rows arrive.
		/// </summary>
		internal virtual void TransmitTableHeader(LanraviaDataTable data, Stream pipeStream)
		{

			LanraviaTable lanraviaTable = new LanraviaTable
			{
				MajorVersion = 1,
				MinorVersion = 0,
				TableName = data.TableName,
				Fields = data.Fields
			};
            lanraviaTable.Transmit(pipeStream);
	        pipeStream.WriteByte(0);
            pipeStream.Flush();
		}

		/// <summary>
		/// Matches TableName against MTables, ignoring case; returns null when nothing matches,
		/// which ExtractQuery reports as TABLE_NOT_FOUND.
		/// </summary>
		public LanraviaTable FindTable(string name, IEnumerable<LanraviaTable> tables)
		{
			var selectedTable = MTables.Find(table => table.TableName.Equals(name, StringComparison.InvariantCultureIgnoreCase));

			return selectedTable;
		}

		/// <summary>
		/// Runs on the asynchronous delegate. Write errors go to onError instead of propagating,
		/// and the pipe is closed in every case. If closing the pipe fails, that exception is
		/// swallowed and clearMExecuteError is called.
		/// </summary>
		private void InternalExecute(DataPipe dataPipe, LanraviaDataTable table, Action<Exception> onError,
			Action clearMExecuteError, EngineCallContext engineCallContext)
		{
			try
			{
				var pipeStream = dataPipe.GetStream(engineCallContext);
				if (table is LanraviaStreamingDataTable)
				{
					WriteStreamDatatoStream(table as LanraviaStreamingDataTable, pipeStream, engineCallContext);
				}
				else
				{
					WriteTableItemsToStream(table, pipeStream, engineCallContext);
				}
			}
			catch (Exception e)
			{
				onError(e);
			}
			finally
			{
			    try
			    {
			        if (dataPipe != null)
			        {
			            dataPipe.Dispose();
			        }
			    }
			    catch (Exception)
			    {
			        clearMExecuteError();
			    }
			}
		}

		internal void WriteTableItemsToStream(LanraviaDataTable table, Stream pipeStream, EngineCallContext engineCallContext)
		{
			WriteTableItemsToStreamImpl(table, pipeStream, engineCallContext);
		}

		/// <summary>
		/// Called when reading multiple rows from a table. Can be overriden if necessary (for instance new
		/// timestamps are stored while fetching the data).
		/// </summary>
		/// <param name="table"></param>
		/// <param name="pipeStream"></param>
		/// <param name="engineCallContext"></param>
		protected virtual void WriteTableItemsToStreamImpl(LanraviaDataTable table, Stream pipeStream, EngineCallContext engineCallContext)
        {
            var writer = new BinaryWriter(pipeStream, StdEncoding);

		    int count = 0;
	        int numRowsRead = 0;
			foreach (LanraviaDataRow row in table.GetRows())
			{
				writeItemToStream(writer, row, table.Fields);
				if ((++count) == 33)
				{
					pipeStream.Flush();
					count = 0;
				}
				++numRowsRead;
			}
			writer.Write(FileSeparator);

			pipeStream.Flush();
            LanraviaLogger.Info(string.Format("WriteTableItemsToStream() - Wrote: {0} table items to stream", numRowsRead), engineCallContext);
		}

		/// <summary>
		/// The COLUMNS listing reads fields through this, so a subclass can change which columns
		/// are reported.
		/// </summary>
		protected virtual LanraviaField[] GetFields(LanraviaTable table)
        {            
            return table.Fields;            
        }

		private delegate void InternalExecuteDelegate(DataPipe dataPipe, LanraviaDataTable table, Action<Exception> onError, Action clearMExecuteError, EngineCallContext engineCallContext);

		private void InternalExecuteCallback( IAsyncResult result )
		{
			InternalExecuteDelegate action = ( InternalExecuteDelegate )result.AsyncState;
			action.EndInvoke( result );
		}

		/// <summary>
		/// Runs synchronously and reports every table in MTables with TABLE_TYPE "TABLE". Disposing
		/// the BinaryWriter also closes outStream before the pipe is disposed.
		/// </summary>
		private void TransmitTablesList(DataPipe dataPipe, EngineCallContext engineCallContext)
		{
			try
			{
				var outStream = dataPipe.GetStream(engineCallContext);
				LanraviaTable lanraviaTable = new LanraviaTable
				{
					TableName = "TABLES",
					MajorVersion = 1,
					MinorVersion = 0,
					Fields = new[]
                               {
                                   new LanraviaField
                                       {
                                           FieldName = "TABLE_NAME", 
                                           Type = LanraviaFieldType.LANRAVIA_TEXT,
                                           Extent = LanraviaFieldExtent.LANRAVIA_COUNTED,
                                           NullRepresentation = LanraviaNullRepresentation.LANRAVIA_NULL_NEVER
                                       },
                                   new LanraviaField {
                                           FieldName = "TABLE_TYPE", 
                                           Type = LanraviaFieldType.LANRAVIA_TEXT,
                                           Extent = LanraviaFieldExtent.LANRAVIA_COUNTED,
                                           NullRepresentation = LanraviaNullRepresentation.LANRAVIA_NULL_NEVER
                                       }
                               }
				};
				lanraviaTable.Transmit(outStream);
				outStream.WriteByte(0);
				
				using ( BinaryWriter writer = new BinaryWriter( outStream, StdEncoding ) )
                {
                    foreach (LanraviaTable table in MTables)
                    {
                            writer.Write( RecordSeparator );
                            LanraviaUtil.WriteProperly(writer, table.TableName);
                            LanraviaUtil.WriteProperly(writer, "TABLE");
                    }
                    writer.Write(FileSeparator);
                }				
			}
			finally
            {
                if (dataPipe != null)
                {
                    dataPipe.Dispose();
                }
            }
		}

		/// <summary>
		/// Writes the header synchronously and the per-field records on an asynchronous delegate,
		/// which closes the pipe.
		/// </summary>
		private void TransmitColumnsList(DataPipe dataPipe, IDictionary<string, string> extraParameters, Action<Exception> onError, EngineCallContext engineCallContext)
		{
			var outStream = dataPipe.GetStream(engineCallContext);
			LanraviaTable lanraviaTable = new LanraviaTable
			{
				TableName = "COLUMNS",
				MajorVersion = 1,
				MinorVersion = 0,
				Fields = new[]
						   {
							   new LanraviaField
								   {
									   FieldName = "TABLE_NAME", 
									   Type = LanraviaFieldType.LANRAVIA_TEXT,
									   Extent = LanraviaFieldExtent.LANRAVIA_COUNTED,
									   NullRepresentation = LanraviaNullRepresentation.LANRAVIA_NULL_NEVER
								   },
							   new LanraviaField {
									   FieldName = "COLUMN_NAME", 
									   Type = LanraviaFieldType.LANRAVIA_TEXT,
									   Extent = LanraviaFieldExtent.LANRAVIA_COUNTED,
									   NullRepresentation = LanraviaNullRepresentation.LANRAVIA_NULL_NEVER
								   },
							   new LanraviaField {
									   FieldName = "DATA_TYPE", 
									   Type = LanraviaFieldType.LANRAVIA_TEXT,
									   Extent = LanraviaFieldExtent.LANRAVIA_COUNTED,
									   NullRepresentation = LanraviaNullRepresentation.LANRAVIA_NULL_NEVER
								   },
							   new LanraviaField {
									   FieldName = "IS_NULLABLE", 
									   Type = LanraviaFieldType.LANRAVIA_TEXT,
									   Extent = LanraviaFieldExtent.LANRAVIA_COUNTED,
									   NullRepresentation = LanraviaNullRepresentation.LANRAVIA_NULL_NEVER
								   },
							   new LanraviaField {
									   FieldName = "REMARKS", 
									   Type = LanraviaFieldType.LANRAVIA_TEXT,
									   Extent = LanraviaFieldExtent.LANRAVIA_COUNTED,
									   NullRepresentation = LanraviaNullRepresentation.LANRAVIA_NULL_NEVER
								   },
							   new LanraviaField {
									   FieldName = "IS_BLOB", 
									   Type = LanraviaFieldType.LANRAVIA_TEXT,
									   Extent = LanraviaFieldExtent.LANRAVIA_COUNTED,
									   NullRepresentation = LanraviaNullRepresentation.LANRAVIA_NULL_NEVER
								   }
						   }
			};
			lanraviaTable.Transmit(outStream);
			outStream.WriteByte(0);

			var listMethod = new Action<DataPipe, string, Action<Exception>, EngineCallContext>(InternalTransmitColumnsList);
			
			// The indexer throws KeyNotFoundException when TABLE_NAME is missing, and Execute then
			// closes the data pipe; a present key with a null value closes it here.
			var tableName = extraParameters["TABLE_NAME"];
			if (tableName != null)
			{
				listMethod.BeginInvoke(dataPipe, tableName, onError, engineCallContext, InternalTransmitColumnsListCallback, listMethod);
			}
			else
			{
				dataPipe.Dispose();
			}
	    }


		/// <summary>
		/// The name must equal a TableName exactly, including case. Otherwise First throws, the
		/// error goes to onError, and the pipe is still closed.
		/// </summary>
		private void InternalTransmitColumnsList(DataPipe dataPipe, string name, Action<Exception> onError, EngineCallContext engineCallContext)
		{
			try
			{
				var outStream = dataPipe.GetStream(engineCallContext);
				using ( BinaryWriter writer = new BinaryWriter( outStream, StdEncoding ) )
				{
					
					LanraviaTable lanraviaTable = MTables.First( t => t.TableName == name );
					var lanraviaFields = GetFields(lanraviaTable);

					foreach ( LanraviaField lanraviaField in lanraviaFields )
						{
							writer.Write( RecordSeparator );
							LanraviaUtil.WriteProperly( writer, lanraviaTable.TableName );
							LanraviaUtil.WriteProperly( writer, lanraviaField.FieldName );
							LanraviaUtil.WriteProperly( writer, lanraviaField.Type.ToString() );
							// "false" when NullRepresentation is the enum's zero value, and "true"
							// for any other value.
							LanraviaUtil.WriteProperly( writer, lanraviaField.NullRepresentation == 0 ? "false" : "true" );
							// REMARKS is always empty, and IS_BLOB is always "false".
							LanraviaUtil.WriteProperly( writer, "" );
							LanraviaUtil.WriteProperly( writer, "false" );
						}
					writer.Write( FileSeparator );
				}
			}
			catch(Exception e)
			{
				onError(e);
			}
			finally
			{
				if (dataPipe != null)
				{
					dataPipe.Dispose();
				}
			}
		}

		private void InternalTransmitColumnsListCallback( IAsyncResult result )
		{
			Action<DataPipe, string, Action<Exception>, EngineCallContext> action = ( Action<DataPipe, string, Action<Exception>, EngineCallContext> )result.AsyncState;
			action.EndInvoke( result );
		}

		/// <summary>
		/// Writes one record separator, then one flag byte per field. A missing value gets the
		/// suppress flag and no data; a present value gets the normal flag and then its binary
		/// form, which BinaryWriter writes little-endian. A field type not listed below gets the
		/// flag byte only.
		/// </summary>
		private void writeItemToStream( BinaryWriter writer, LanraviaDataRow row, IEnumerable<LanraviaField> fields )
		{
			writer.Write( RecordSeparator );
			foreach ( LanraviaField lanraviaField in fields )
			{
				LanraviaDataValue value = row[ lanraviaField ];
				if ( value == null )
				{
					writer.Write( ( byte )LanraviaNullFlag.LANRAVIA_NULL_FLAG_SUPPRESS_DATA );
				}
				else
				{
					writer.Write( ( byte )LanraviaNullFlag.LANRAVIA_NULL_FLAG_NORMAL );

					switch ( lanraviaField.Type )
					{
					case LanraviaFieldType.LANRAVIA_IEEE_REAL:
						writer.Write( value.Double );
						break;
					case LanraviaFieldType.LANRAVIA_SIGNED_INTEGER:
						writer.Write( value.Integer );
						break;
					case LanraviaFieldType.LANRAVIA_SIGNED_LONG:
						writer.Write( value.Long );
						break;
					case LanraviaFieldType.LANRAVIA_SIGNED_SHORT:
						writer.Write( value.Short );
						break;
					case LanraviaFieldType.LANRAVIA_SIGNED_BYTE:
						writer.Write( value.SByte );
						break;
					case LanraviaFieldType.LANRAVIA_TEXT:
						if ( lanraviaField.FieldFormat.Type == FieldAttrType.DATE )
						{
							// The "s" format yields yyyy-MM-ddTHH:mm:ss with invariant culture,
							// independent of the machine's locale.
							string text = value.DateTime.ToString("s", CultureInfo.InvariantCulture);
							LanraviaUtil.WriteProperly( writer, text );

						}
						else
						{
							LanraviaUtil.WriteProperly( writer, value.Text );
						}
						break;
					}
				}
			}
		}

		internal string ConnectionString { get; set; }
		internal LanraviaConnectOptions Options { get; set; }
	}
}
