namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// The implicit numbering starts at LANRAVIA_FIX = 0, so the order of members must be kept.
    /// </summary>
    public enum LanraviaFieldExtent
    {
        LANRAVIA_FIX,
        LANRAVIA_COUNTED,
        LANRAVIA_ZERO_TERMINATED,
        LANRAVIA_QV_SPECIAL
    }
}
