namespace Garvovex.Connectors.SDK.Common
{
    /// <summary>
    /// How the program serves: the engine's command pipe, one standalone query to a file, or gRPC.
    /// </summary>
    public enum ExecutionMode
    {
        Lanravia,
        Standalone,
        Grpc
    }
}
