using Garvovex.Connectors.SDK.Common.Services;

namespace Garvovex.Connectors.Rest.Services
{
    // Registered by Program, but nothing calls a member of it.
    public class RestQueryParserService : IQueryParserService
    {
    }
}
