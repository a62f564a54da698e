using System.Linq;
using System.Threading.Tasks;
using Garvovex.Proto;
using Grpc.Core;
using Grpc.Health.V1;
using Grpc.HealthCheck;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Serves the health service on 127.0.0.1, plus the Connector service when given a
    /// LanraviaServer and the HostedDrive service when given an IFileHostingProvider. Both share
    /// one RequestManagementService, so file transfers and reloads count against the same limits.
    /// </summary>
    public class GrpcHost
    {
        private readonly Server _server;
        private readonly HealthServiceImpl _health = new HealthServiceImpl();

        public GrpcHost(GrpcConfigInfo config, LanraviaServer lanraviaServer = null, MetaInfo metaInfo = null, IFileHostingProvider fileHostingProvider = null)
        {
            RequestManagement = new RequestManagementService(config);
            _server = new Server { Ports = { new ServerPort("127.0.0.1", config.Port, ServerCredentials.Insecure) } };
            _server.Services.Add(Health.BindService(_health));
            if (lanraviaServer != null)
            {
                _server.Services.Add(Connector.BindService(new ConnectorGrpcService(lanraviaServer, metaInfo, RequestManagement)));
            }
            if (fileHostingProvider != null)
            {
                _server.Services.Add(HostedDrive.BindService(new HostedDriveGrpcService(fileHostingProvider, RequestManagement)));
            }
        }

        public RequestManagementService RequestManagement { get; private set; }

        /// <summary>
        /// The bound port, which differs from the configured one when that was 0.
        /// </summary>
        public int Port
        {
            get { return _server.Ports.Single().BoundPort; }
        }

        public void Start()
        {
            _server.Start();
            _health.SetStatus("", HealthCheckResponse.Types.ServingStatus.Serving);
        }

        /// <summary>
        /// Refuses new calls at once, lets the running ones finish, then stops the server.
        /// </summary>
        public async Task ShutdownAsync()
        {
            RequestManagement.RequestShutdown();
            _health.SetStatus("", HealthCheckResponse.Types.ServingStatus.NotServing);
            while (!RequestManagement.IsShutdownCleanupComplete)
            {
                await Task.Delay(100);
            }
            await _server.ShutdownAsync();
        }
    }
}
