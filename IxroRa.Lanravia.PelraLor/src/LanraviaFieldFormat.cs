/*
 * Holds a field's attribute type and decimal count, read by data-contract serialization as
 * fieldAttrType and nDec, and written as a FieldFormat XML element.
 */
using System.Runtime.Serialization;
using System.Xml;

namespace IxroRa.Lanravia.PelraLor
{
    [DataContract]
    class LanraviaFieldFormat
    {
        [DataMember(Name = "fieldAttrType")]
        internal FieldAttrType Type { get; set; }

		[DataMember(Name = "nDec")]
		internal int nDec { get; set; }

        internal void Transmit(XmlWriter writer)
        {
            writer.WriteStartElement("FieldFormat");
            writer.WriteElementString("Type", Type.ToString());
            writer.WriteElementString("nDec", nDec.ToString());
            writer.WriteEndElement();
        }              
    }
}
