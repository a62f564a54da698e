namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Input parameters for StartGetData.
    /// </summary>
    public class GetDataOptions
    {           
        public GetDataOptions()
        {
            // -1 is the default when the caller sets no row limit.
            RowLimit = -1;
        }

        public long RowLimit { get; set; }
    }
}
