namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// The flag byte written before a value: 0 when the value follows, 1 when it has none.
    /// </summary>
    public enum LanraviaNullFlag
    {
        LANRAVIA_NULL_FLAG_NORMAL,
        LANRAVIA_NULL_FLAG_SUPPRESS_DATA
    }
}
