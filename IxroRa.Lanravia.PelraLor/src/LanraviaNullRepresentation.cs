using System.Runtime.Serialization;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Default is LANRAVIA_NULL_NEVER (0). The values are implicit, so member order is significant.
    /// </summary>
    [DataContract(Name = "nullrepresentation")]
    public enum LanraviaNullRepresentation
    {
        [EnumMember()]
        LANRAVIA_NULL_NEVER,
        [EnumMember()]
        LANRAVIA_NULL_ZERO_LENGTH,
        [EnumMember()]
        LANRAVIA_NULL_FLAG_WITH_UNDEFINED_DATA,
        [EnumMember()]
        LANRAVIA_NULL_FLAG_SUPPRESS_DATA
    }
}
