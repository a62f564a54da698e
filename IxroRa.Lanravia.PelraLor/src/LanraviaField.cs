using System.Runtime.Serialization;
using System.Xml;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// A column of a LanraviaTable. Only the name is serialized into JSON field lists.
    /// </summary>
    [DataContract]
    public class LanraviaField
    {
        private LanraviaFieldFormat _fieldFormat;

        [DataMember(Name = "qName")]
        public string FieldName { get; set; }

        public LanraviaFieldType Type { get; set; }

        public LanraviaFieldExtent Extent { get; set; }

        public LanraviaNullRepresentation NullRepresentation { get; set; }

        /// <summary>
        /// Created on first use, so it is never null, also after deserialization.
        /// </summary>
        internal LanraviaFieldFormat FieldFormat
        {
            get { return _fieldFormat ?? (_fieldFormat = new LanraviaFieldFormat()); }
            set { _fieldFormat = value; }
        }

        internal void Transmit(XmlWriter writer)
        {
            writer.WriteStartElement("LanraviaFieldHeader");
            writer.WriteElementString("FieldName", FieldName);
            writer.WriteElementString("Type", Type.ToString());
            writer.WriteElementString("Extent", Extent.ToString());
            writer.WriteElementString("NullRepresentation", NullRepresentation.ToString());
            FieldFormat.Transmit(writer);
            writer.WriteEndElement();
        }
    }
}
