using System.Collections.Generic;
using IxroRa.Lanravia.PelraLor;
using Newtonsoft.Json.Linq;

namespace Garvovex.Connectors.SDK.Common.Factories
{
    public interface ISourceConnectionFactory
    {
        LanraviaConnection Create();
    }

    /// <summary>
    /// Gives the rows of one table of a fetched document.
    /// </summary>
    public interface IConnectorSourceDataReaderFactory
    {
        IEnumerable<LanraviaDataRow> GetRows(JToken document, LanraviaTable table);
    }

    /// <summary>
    /// Builds the connection string that LANRAVIA_CONNECT accepts from what the dialog asked for.
    /// </summary>
    public interface IConnectionPropertiesFactory
    {
        string Create(string url, string userId, string password);
    }
}
