/*
 * Declares what a connector supplies for a GetData run: connecting, table metadata, starting and
 * ending data delivery, disconnecting and an ExecuteInfo summary. Rows travel through the
 * BlockingCollection passed to StartGetData.
 */
using System.Collections.Concurrent;

namespace IxroRa.Lanravia.PelraLor
{
	public interface IConnectorLanraviaExecute
	{
		LanraviaConnection Connect(string connectionString);
		LanraviaDataTable GetTableMetadata(LanraviaConnection connection, string statement);
        LanraviaDataTable GetTableMetadata (LanraviaConnection connection);
        WriteDataInfo StartGetData(LanraviaConnection connection, BlockingCollection<object[]> sourceDataRows, GetDataOptions options);
		void EndGetData();
		void Disconnect(LanraviaConnection connection);
		void Summary(ExecuteInfo info);
	}
}
