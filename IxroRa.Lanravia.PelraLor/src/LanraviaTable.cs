using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// A table that a connection offers: its name, fields and the rows the connector supplies
    /// through GetRows. Only the name is serialized into JSON table lists.
    /// </summary>
    [DataContract]
    public class LanraviaTable
    {
        [DataMember(Name = "qName")]
        public string TableName { get; set; }

        public int MajorVersion { get; set; }

        public int MinorVersion { get; set; }

        public LanraviaField[] Fields { get; set; }

        /// <summary>
        /// Set by the connector; called each time the rows are written.
        /// </summary>
        public Func<IEnumerable<LanraviaDataRow>> GetRows { get; set; }

        /// <summary>
        /// Field names compare ignoring case; an unknown name gives null.
        /// </summary>
        public LanraviaField this[string fieldName]
        {
            get { return Fields.FirstOrDefault(field => string.Equals(field.FieldName, fieldName, StringComparison.InvariantCultureIgnoreCase)); }
        }

        /// <summary>
        /// Writes the table header as UTF-8 XML. The stream stays open, and the caller writes the
        /// zero byte that ends the header.
        /// </summary>
        public void Transmit(Stream stream)
        {
            var settings = new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false), CloseOutput = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("LanraviaTableHeader");
                writer.WriteElementString("MajorVersion", MajorVersion.ToString());
                writer.WriteElementString("MinorVersion", MinorVersion.ToString());
                writer.WriteElementString("TableName", TableName);
                writer.WriteStartElement("Fields");
                foreach (LanraviaField field in Fields)
                {
                    field.Transmit(writer);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
