using System.Linq;
using Garvovex.Connectors.SDK.Common.Services;
using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.Rest.Services
{
    public class RestQueryBuilderService : IQueryBuilderService
    {
        /// <summary>
        /// "SELECT * FROM t" when every field is chosen, else "SELECT a, b FROM t".
        /// </summary>
        public string BuildSelect(LanraviaTable table, LanraviaField[] fields)
        {
            string list = fields.Length == table.Fields.Length ? "*" : string.Join(", ", fields.Select(field => field.FieldName));
            return string.Format("SELECT {0} FROM {1}", list, table.TableName);
        }
    }
}
