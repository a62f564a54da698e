/*
 * Field attribute kinds serialized under the contract name fieldattrtype. No EnumMember sets a
 * Value, so each member name is its serialized text, and UNKNOWN is the zero default.
 */
using System.Runtime.Serialization;

namespace IxroRa.Lanravia.PelraLor
{
    [DataContract(Name = "fieldattrtype")]
    public enum FieldAttrType
    {
        [EnumMember()]
        UNKNOWN,
        [EnumMember()]
        ASCII,
        [EnumMember()]
        INTEGER,
        [EnumMember()]
        REAL,
        [EnumMember()]
        FIX,
        [EnumMember()]
        MONEY,
        [EnumMember()]
        DATE,
        [EnumMember()]
        TIME,
        [EnumMember()]
        TIMESTAMP,
        [EnumMember()]
        INTERVAL
    }
}
