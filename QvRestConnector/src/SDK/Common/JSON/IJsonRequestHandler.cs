using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.SDK.Common.JSON
{
    /// <summary>
    /// Answers a JsonRequest generic command; an unknown method gives "".
    /// </summary>
    public interface IJsonRequestHandler
    {
        string Handle(string method, string[] userParameters, LanraviaConnection connection);
    }
}
