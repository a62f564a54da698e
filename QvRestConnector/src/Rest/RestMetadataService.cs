using System.Collections.Generic;
using System.Linq;
using Garvovex.Connectors.SDK.Common.Source;
using IxroRa.Lanravia.PelraLor;
using Newtonsoft.Json.Linq;

namespace Garvovex.Connectors.Rest
{
    /// <summary>
    /// Finds the tables of a JSON document. An array is table "root" of its objects. An object is
    /// table "root" with one row of its scalar properties, plus one table per property that holds an
    /// array of objects, named after the property.
    /// </summary>
    public class RestMetadataService : ISourceMetadataService
    {
        public const string RootTable = "root";

        public List<LanraviaTable> GetTables(JToken document)
        {
            var tables = new List<LanraviaTable> { CreateTable(RootTable, GetRecords(document, RootTable)) };
            var root = document as JObject;
            if (root != null)
            {
                foreach (JProperty property in root.Properties().Where(p => IsObjectArray(p.Value)))
                {
                    tables.Add(CreateTable(property.Name, GetRecords(document, property.Name)));
                }
            }
            return tables;
        }

        /// <summary>
        /// The objects whose properties make the rows of a table.
        /// </summary>
        internal static IEnumerable<JObject> GetRecords(JToken document, string tableName)
        {
            if (tableName != RootTable)
            {
                return document[tableName].Children<JObject>();
            }
            var root = document as JObject;
            return root != null ? new[] { root } : document.Children<JObject>();
        }

        private static bool IsObjectArray(JToken value)
        {
            return value is JArray && value.HasValues && value.All(item => item is JObject);
        }

        /// <summary>
        /// Columns are the scalar properties in first-seen order. A column is a real number when
        /// every value it has is a number, else text; null and missing values decide nothing, so a
        /// column with no value at all is text.
        /// </summary>
        private static LanraviaTable CreateTable(string name, IEnumerable<JObject> records)
        {
            var columns = new List<string>();
            var numeric = new Dictionary<string, bool?>();
            foreach (JProperty property in records.SelectMany(record => record.Properties()))
            {
                var value = property.Value as JValue;
                if (value == null)
                {
                    continue;
                }
                if (!numeric.ContainsKey(property.Name))
                {
                    columns.Add(property.Name);
                    numeric[property.Name] = null;
                }
                if (value.Type != JTokenType.Null)
                {
                    bool isNumber = value.Type == JTokenType.Integer || value.Type == JTokenType.Float;
                    numeric[property.Name] = isNumber && numeric[property.Name] != false;
                }
            }

            return new LanraviaTable
            {
                TableName = name,
                MajorVersion = 1,
                Fields = columns.Select(column => CreateField(column, numeric[column] == true)).ToArray()
            };
        }

        private static LanraviaField CreateField(string name, bool isNumber)
        {
            // Connector tables always write a null flag per value, so the flag is declared.
            return new LanraviaField
            {
                FieldName = name,
                Type = isNumber ? LanraviaFieldType.LANRAVIA_IEEE_REAL : LanraviaFieldType.LANRAVIA_TEXT,
                Extent = isNumber ? LanraviaFieldExtent.LANRAVIA_FIX : LanraviaFieldExtent.LANRAVIA_COUNTED,
                NullRepresentation = LanraviaNullRepresentation.LANRAVIA_NULL_FLAG_SUPPRESS_DATA
            };
        }
    }
}
