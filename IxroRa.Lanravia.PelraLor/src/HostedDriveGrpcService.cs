/*
 * Implements the HostedDrive gRPC service by forwarding each call to an IFileHostingProvider.
 * Calls that carry a Setup message convert it into a GrpcRawConnectionInfo first. Download and
 * Upload instead pass the raw request stream and the call's cancellation token to the provider.
 * Only these two transfers go through the shared RequestManagementService: they are registered
 * before the provider runs and unregistered in finally. Capabilities, metadata and listing calls
 * are therefore never refused for load.
 */
using System.Threading.Tasks;
using Garvovex.Proto;
using Grpc.Core;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Hands each HostedDrive call on to the provider with the engine call context from the
    /// request headers. Downloads and uploads are counted as long-lived requests.
    /// </summary>
    internal class HostedDriveGrpcService : HostedDrive.HostedDriveBase
    {
        private readonly IFileHostingProvider _provider;
        private readonly RequestManagementService _requests;

        public HostedDriveGrpcService(IFileHostingProvider provider, RequestManagementService requests)
        {
            _provider = provider;
            _requests = requests;
        }

        public override Task<Capabilities> GetCapabilities(CapabilitiesRequest request, ServerCallContext context)
        {
            // The provider answers synchronously, and its result is wrapped in a completed Task.
            return Task.FromResult(_provider.GetCapabilities(EngineCallContextFactory.Create(context), GrpcServiceUtils.GetConnectionInfoFromRequest(request.Setup)));
        }

        public override Task<FileMeta> Metadata(MetadataRequest request, ServerCallContext context)
        {
            return Task.FromResult(_provider.GetFileMetadata(EngineCallContextFactory.Create(context), GrpcServiceUtils.GetConnectionInfoFromRequest(request.Setup), request.FileName));
        }

        public override async Task List(ListRequest request, IServerStreamWriter<ListItem> responseStream, ServerCallContext context)
        {
            // Items are written one at a time as the provider yields them, with each write awaited
            // before the next item is taken.
            foreach (ListItem item in _provider.GetFileList(EngineCallContextFactory.Create(context), GrpcServiceUtils.GetConnectionInfoFromRequest(request.Setup), request.PathPattern))
            {
                await responseStream.WriteAsync(item);
            }
        }

        public override async Task Download(IAsyncStreamReader<DownloadRequest> requestStream, IServerStreamWriter<DownloadResponse> responseStream, ServerCallContext context)
        {
            // Register sits outside the try: if it refuses the call, nothing was registered, so
            // nothing must be unregistered.
            Register(LongLivedRequestType.FileDownload);
            try
            {
                // The provider reads the request stream and writes the responses itself; the token
                // lets it stop when the call ends.
                await _provider.Download(EngineCallContextFactory.Create(context), requestStream, responseStream, context.CancellationToken);
            }
            finally
            {
                _requests.UnregisterRequest(LongLivedRequestType.FileDownload);
            }
        }

        public override async Task<UploadResponse> Upload(IAsyncStreamReader<UploadRequest> requestStream, ServerCallContext context)
        {
            Register(LongLivedRequestType.FileUpload);
            try
            {
                // The provider's response becomes the call's single reply, and the count is
                // released after it has been produced or has failed.
                return await _provider.Upload(EngineCallContextFactory.Create(context), requestStream, context.CancellationToken);
            }
            finally
            {
                _requests.UnregisterRequest(LongLivedRequestType.FileUpload);
            }
        }

        /// <summary>
        /// Transfers may run above the reload limit by the configured allowance, so only both
        /// limits together refuse one.
        /// </summary>
        private void Register(LongLivedRequestType requestType)
        {
            // A transfer goes ahead while either limit still has room; only when both report full
            // is it refused.
            if (_requests.AtCapacity && _requests.AtAdditionalFileTransferCapacity)
            {
                throw new RpcException(new Status(StatusCode.ResourceExhausted, "Too many active requests."));
            }
            _requests.RegisterRequest(requestType);
        }
    }
}
