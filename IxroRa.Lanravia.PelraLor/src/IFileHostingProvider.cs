using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Garvovex.Proto;
using Grpc.Core;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// This is a gRPC-facing contract. Every call receives the engine call context, so
    /// implementations can log through LanraviaLogger with it.
    /// </summary>
    public interface IFileHostingProvider
    {
        Capabilities GetCapabilities(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo);
        FileMeta GetFileMetadata(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo, string fileName);
        IEnumerable<ListItem> GetFileList(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo, string pathPattern);
        /// <summary>
        /// This is a bidirectional stream: requests are read from requestStream and responses are
        /// written to responseStream until the stream ends or cancellationToken fires.
        /// </summary>
        Task Download(EngineCallContext engineCallContext, IAsyncStreamReader<DownloadRequest> requestStream,
            IServerStreamWriter<DownloadResponse> responseStream, CancellationToken cancellationToken);
        /// <summary>
        /// This is a client stream: all upload requests are read and then answered with a single
        /// UploadResponse.
        /// </summary>
        Task<UploadResponse> Upload(EngineCallContext engineCallContext, IAsyncStreamReader<UploadRequest> requestStream,
            CancellationToken cancellationToken);
    }
}
