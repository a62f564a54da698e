using System.Runtime.Serialization;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// The contract name and member order are fixed, because the implicit numbering starts at
    /// LANRAVIA_SIGNED_INTEGER = 0.
    /// </summary>
    [DataContract(Name = "fieldtype")]
    public enum LanraviaFieldType
    {
        [EnumMember()]
        LANRAVIA_SIGNED_INTEGER,
        [EnumMember()]
        LANRAVIA_IEEE_REAL,
        [EnumMember()]
        LANRAVIA_TEXT,
        [EnumMember()]
        LANRAVIA_SIGNED_LONG,
        [EnumMember()]
        LANRAVIA_SIGNED_SHORT,
        [EnumMember()]
        LANRAVIA_SIGNED_BYTE,
        [EnumMember()]
        LANRAVIA_QV_DUAL
    }
}
