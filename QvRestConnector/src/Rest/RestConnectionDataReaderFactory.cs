using System.Collections.Generic;
using Garvovex.Connectors.SDK.Common.Factories;
using IxroRa.Lanravia.PelraLor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Garvovex.Connectors.Rest
{
    /// <summary>
    /// Reads the rows of a table that RestMetadataService found, one per record.
    /// </summary>
    public class RestConnectionDataReaderFactory : IConnectorSourceDataReaderFactory
    {
        public IEnumerable<LanraviaDataRow> GetRows(JToken document, LanraviaTable table)
        {
            foreach (JObject record in RestMetadataService.GetRecords(document, table.TableName))
            {
                var row = new LanraviaDataRow();
                foreach (LanraviaField field in table.Fields)
                {
                    // A missing property and JSON null both leave the field without a value.
                    var value = record[field.FieldName] as JValue;
                    if (value == null || value.Type == JTokenType.Null)
                    {
                        continue;
                    }
                    if (field.Type == LanraviaFieldType.LANRAVIA_IEEE_REAL)
                    {
                        // The explicit conversion also takes integers beyond 64 bits.
                        row[field] = (double)value;
                    }
                    else
                    {
                        // Booleans and numbers in a text column keep their JSON spelling.
                        row[field] = value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
                    }
                }
                yield return row;
            }
        }
    }
}
