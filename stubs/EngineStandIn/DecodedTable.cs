// A plain stand-in for the engine (the host program that starts connectors): reads the data
// stream a connector writes to a data pipe or a standalone file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using IxroRa.Lanravia.PelraLor;

namespace EngineStandIn
{
    /// <summary>
    /// One decoded table: the header's name and fields, and the rows (null for no value).
    /// </summary>
    public class DecodedTable
    {
        public string TableName { get; set; }
        public List<string> FieldNames { get; } = new List<string>();
        public List<object[]> Rows { get; } = new List<object[]>();

        /// <summary>
        /// False when the stream closed before the end mark 0x1C.
        /// </summary>
        public bool Ended { get; set; }

        /// <summary>
        /// Header XML up to a zero byte, then records (0x1E, per field a flag byte unless the
        /// field is NULL_NEVER, then the value) until 0x1C. Null when the stream is empty.
        /// </summary>
        public static DecodedTable Read(Stream stream)
        {
            var header = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) > 0)
            {
                header.WriteByte((byte)b);
            }
            if (header.Length == 0)
            {
                return null;
            }
            var doc = new XmlDocument();
            doc.Load(new MemoryStream(header.ToArray()));
            var table = new DecodedTable { TableName = doc.SelectSingleNode("/LanraviaTableHeader/TableName").InnerText };
            var types = new List<LanraviaFieldType>();
            var flagged = new List<bool>();
            foreach (XmlNode field in doc.SelectNodes("/LanraviaTableHeader/Fields/LanraviaFieldHeader"))
            {
                table.FieldNames.Add(field["FieldName"].InnerText);
                types.Add((LanraviaFieldType)Enum.Parse(typeof(LanraviaFieldType), field["Type"].InnerText));
                flagged.Add(field["NullRepresentation"].InnerText != LanraviaNullRepresentation.LANRAVIA_NULL_NEVER.ToString());
            }
            var reader = new BinaryReader(stream, Encoding.UTF8);
            while ((b = stream.ReadByte()) == 0x1E)
            {
                var row = new object[types.Count];
                for (int i = 0; i < row.Length; i++)
                {
                    if (flagged[i] && reader.ReadByte() == (byte)LanraviaNullFlag.LANRAVIA_NULL_FLAG_SUPPRESS_DATA)
                    {
                        continue;
                    }
                    switch (types[i])
                    {
                        case LanraviaFieldType.LANRAVIA_IEEE_REAL: row[i] = reader.ReadDouble(); break;
                        case LanraviaFieldType.LANRAVIA_SIGNED_INTEGER: row[i] = reader.ReadInt32(); break;
                        case LanraviaFieldType.LANRAVIA_SIGNED_LONG: row[i] = reader.ReadInt64(); break;
                        case LanraviaFieldType.LANRAVIA_SIGNED_SHORT: row[i] = reader.ReadInt16(); break;
                        case LanraviaFieldType.LANRAVIA_SIGNED_BYTE: row[i] = reader.ReadSByte(); break;
                        case LanraviaFieldType.LANRAVIA_TEXT: row[i] = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32())); break;
                        default: throw new InvalidDataException("Cannot decode field type " + types[i]);
                    }
                }
                table.Rows.Add(row);
            }
            table.Ended = b == 0x1C;
            return table;
        }

        public static string Format(object value)
        {
            return value == null ? "(null)" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public void Print(TextWriter output)
        {
            output.WriteLine("  table {0}: {1}", TableName, string.Join(" | ", FieldNames));
            foreach (object[] row in Rows)
            {
                output.WriteLine("    " + string.Join(" | ", row.Select(Format)));
            }
            output.WriteLine(Ended ? "  ({0} rows)" : "  ({0} rows; the stream closed before its end mark)", Rows.Count);
        }
    }
}
