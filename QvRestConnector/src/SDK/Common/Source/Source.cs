using System.Collections.Generic;
using IxroRa.Lanravia.PelraLor;
using Newtonsoft.Json.Linq;

namespace Garvovex.Connectors.SDK.Common.Source
{
    /// <summary>
    /// Marks the connection type that the container creates for the connector.
    /// </summary>
    public interface ISourceConnection
    {
    }

    /// <summary>
    /// Finds the tables and their fields in a fetched document.
    /// </summary>
    public interface ISourceMetadataService
    {
        List<LanraviaTable> GetTables(JToken document);
    }
}
