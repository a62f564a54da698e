/*
 * Runs a GrpcHost over a real channel and checks file transfer, download errors and shutdown. Each
 * test gets its own temp folder served by a FolderFileHostingProvider, a host limited to one
 * active reload, and a HostedDrive client on the host's port. Download errors and refusals reach
 * the client as RpcException status codes. The tests reach capacity and shutdown states by
 * registering and unregistering requests directly on RequestManagement. Dispose closes the channel
 * and shuts the host down if no test did so already, then deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FileHosting;
using Garvovex.Proto;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Health.V1;
using Xunit;

namespace IxroRa.Lanravia.PelraLor.Tests
{
    /// <summary>
    /// The host with the example's folder provider, called over a real channel on 127.0.0.1.
    /// </summary>
    public class GrpcHostTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own GUID folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly GrpcHost _host;
        private readonly Channel _channel;
        private readonly HostedDrive.HostedDriveClient _client;

        public GrpcHostTests()
        {
            TestLog.Ensure();
            Directory.CreateDirectory(_folder);
            _host = new GrpcHost(new GrpcConfigInfo { MaxActiveReloads = 1 }, fileHostingProvider: new FolderFileHostingProvider(_folder));
            // Start runs before the channel is made, so the host is listening on Port when calls
            // arrive.
            _host.Start();
            _channel = new Channel("127.0.0.1", _host.Port, ChannelCredentials.Insecure);
            _client = new HostedDrive.HostedDriveClient(_channel);
        }

        public void Dispose()
        {
            _channel.ShutdownAsync().Wait();
            // The shutdown test already calls ShutdownAsync, and this check keeps Dispose from
            // calling it a second time.
            if (!_host.RequestManagement.IsShutdownRequested)
            {
                _host.ShutdownAsync().Wait();
            }
            // The recursive delete removes the files that tests wrote into the folder.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task DownloadsInChunksAndUploads()
        {
            // The Random(1) seed makes the 100000 bytes the same on every run. With a chunk length
            // of 65536, the first chunk is 65536 bytes with Last false and the second is 34464
            // bytes with Last true.
            var content = new byte[100000];
            new Random(1).NextBytes(content);
            File.WriteAllBytes(Path.Combine(_folder, "big.bin"), content);

            var chunks = await Download(new DownloadRequest { File = new DownloadRequest.Types.File { Name = "big.bin" } }, new DownloadRequest { Chunk = new DownloadRequest.Types.Chunk { Length = 65536 } });
            Assert.Equal(new[] { false, true }, chunks.Select(chunk => chunk.Last));
            Assert.Equal(content, chunks.SelectMany(chunk => chunk.Data).ToArray());

            using (var upload = _client.Upload())
            {
                await upload.RequestStream.WriteAsync(new UploadRequest { File = new UploadRequest.Types.File { Name = "up.bin" } });
                // The upload splits the content at 70000 bytes, not at the download's chunk size.
                // The stored file is then compared byte for byte with the original.
                await upload.RequestStream.WriteAsync(new UploadRequest { Chunk = new UploadRequest.Types.Chunk { Data = ByteString.CopyFrom(content, 0, 70000) } });
                await upload.RequestStream.WriteAsync(new UploadRequest { Chunk = new UploadRequest.Types.Chunk { Data = ByteString.CopyFrom(content, 70000, 30000) } });
                await upload.RequestStream.CompleteAsync();
                // Awaiting the response waits for the server to finish the upload before the file
                // is read back.
                await upload.ResponseAsync;
            }
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(_folder, "up.bin")));
        }

        [Fact]
        public async Task DownloadErrors()
        {
            // A chunk request with no file request before it is answered with InvalidArgument.
            var chunkFirst = await Assert.ThrowsAsync<RpcException>(() => Download(new DownloadRequest { Chunk = new DownloadRequest.Types.Chunk { Length = 10 } }));
            Assert.Equal(StatusCode.InvalidArgument, chunkFirst.StatusCode);

            var missing = await Assert.ThrowsAsync<RpcException>(() => Download(new DownloadRequest { File = new DownloadRequest.Types.File { Name = "missing.txt" } }));
            Assert.Equal(StatusCode.NotFound, missing.StatusCode);

            // One reload fills MaxActiveReloads, and the allowance of 0 leaves no room for transfers.
            _host.RequestManagement.RegisterRequest(LongLivedRequestType.GetData);
            var refused = await Assert.ThrowsAsync<RpcException>(() => Download());
            Assert.Equal(StatusCode.ResourceExhausted, refused.StatusCode);
            // Unregistering brings the count back down before Dispose.
            _host.RequestManagement.UnregisterRequest(LongLivedRequestType.GetData);
        }

        [Fact]
        public async Task ShutdownAnswersNotServingAndWaitsForActiveCalls()
        {
            var health = new Health.HealthClient(_channel);
            Assert.Equal(HealthCheckResponse.Types.ServingStatus.Serving, health.Check(new HealthCheckRequest()).Status);

            // The registered upload stands for a call still running, so shutdown cannot finish
            // yet.
            _host.RequestManagement.RegisterRequest(LongLivedRequestType.FileUpload);
            Task shutdown = _host.ShutdownAsync();
            // Health reports NotServing as soon as shutdown starts, while the active call is still
            // counted.
            Assert.Equal(HealthCheckResponse.Types.ServingStatus.NotServing, health.Check(new HealthCheckRequest()).Status);
            Assert.False(shutdown.IsCompleted);

            _host.RequestManagement.UnregisterRequest(LongLivedRequestType.FileUpload);
            // The shutdown task completes only after the last registered request is gone.
            await shutdown;
        }

        /// <summary>
        /// Writes every request and then completes the request stream, so the server sees all of
        /// them before any reply is read. It keeps only responses that carry a chunk, and error
        /// statuses surface from MoveNext as RpcException.
        /// </summary>
        private async Task<DownloadResponse.Types.Chunk[]> Download(params DownloadRequest[] requests)
        {
            using (var download = _client.Download())
            {
                foreach (DownloadRequest request in requests)
                {
                    await download.RequestStream.WriteAsync(request);
                }
                await download.RequestStream.CompleteAsync();
                var chunks = new System.Collections.Generic.List<DownloadResponse.Types.Chunk>();
                while (await download.ResponseStream.MoveNext())
                {
                    if (download.ResponseStream.Current.Chunk != null)
                    {
                        chunks.Add(download.ResponseStream.Current.Chunk);
                    }
                }
                return chunks.ToArray();
            }
        }
    }
}
