/*
 * Structs passed between data writers. WriteDataInfo bundles the cancellation token, the row queue
 * and two completion events, and copies of it share the same queue and events. WriteRowInfo holds
 * row and byte totals and a cancelled flag.
 */
using System.Collections.Concurrent;
using System.Threading;
using IxroRa.Lanravia.PelraLor.Logging;

namespace IxroRa.Lanravia.PelraLor
{
    public struct WriteDataInfo
    {
        public CancellationToken Token;
        public BlockingCollection<object[]> RowCollection;
        public ManualResetEventSlim GetRowsCompleteEvent;
        public ManualResetEventSlim GetDataCompleteEvent;
    }

    public struct WriteRowInfo
    {
        public ulong TotalRows;
        public ulong BytesLoaded;
        public bool Cancelled;
    }
}
