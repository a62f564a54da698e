namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// A table whose header and rows the connection writes itself through WriteStreamDatatoStream.
    /// </summary>
    public class LanraviaStreamingDataTable : LanraviaDataTable
    {
        public LanraviaStreamingDataTable(LanraviaTable table)
            : base(table)
        {
        }
    }
}
