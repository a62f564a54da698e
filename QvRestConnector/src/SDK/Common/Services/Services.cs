using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.SDK.Common.Services
{
    /// <summary>
    /// Tries a connection and says in a message whether it worked.
    /// </summary>
    public interface ITestConnectionService
    {
        Info TestConnection(LanraviaConnection connection);
    }

    /// <summary>
    /// Builds a SELECT that LanraviaConnection.ExtractQuery reads.
    /// </summary>
    public interface IQueryBuilderService
    {
        string BuildSelect(LanraviaTable table, LanraviaField[] fields);
    }

    // Registered by Program, but nothing calls a member of them.
    public interface IQueryParserService
    {
    }

    public class InMemoryCachingService
    {
    }

    public class TableInfoCacheService
    {
    }
}
