/*
 * Starts a GrpcHost over FolderFileHostingProvider on the given folder, then opens an insecure
 * channel to the port the host reports after Start and runs one client pass on it. Main blocks on
 * that pass with Wait, then shuts the channel down and then the host. The pass uploads generated
 * text, lists the folder, reads the file's metadata and downloads the file, then prints whether
 * the downloaded bytes equal the uploaded ones.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Garvovex.Proto;
using Google.Protobuf;
using Grpc.Core;
using IxroRa.Lanravia.PelraLor;
using IxroRa.Lanravia.PelraLor.Logging;
using log4net;

namespace FileHosting
{
    /// <summary>
    /// Serves a folder on the gRPC host, then uses it as a HostedDrive client: capabilities, an
    /// upload, the listing, metadata and a download in several chunks.
    /// </summary>
    public class Program
    {
        private const string FileName = "roundtrip.txt";
        /// <summary>
        /// Used both as the size of each uploaded chunk and as the Length of the one download Chunk
        /// request.
        /// </summary>
        private const int ChunkSize = 8192;

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: FileHosting.exe <folder> [port]");
                return 1;
            }
            // The library logs through LanraviaLogger; an unconfigured log4net logger keeps it quiet.
            LanraviaLogger.Configure(LogManager.GetLogger(typeof(Program)), "FileHosting");
            // Without a second argument the port is 0, and the client then connects to host.Port
            // rather than to the argument.
            var host = new GrpcHost(new GrpcConfigInfo { Port = args.Length > 1 ? int.Parse(args[1]) : 0 }, fileHostingProvider: new FolderFileHostingProvider(args[0]));
            host.Start();
            Console.WriteLine("Serving " + args[0] + " on 127.0.0.1:" + host.Port);
            var channel = new Channel("127.0.0.1", host.Port, ChannelCredentials.Insecure);
            RunClient(new HostedDrive.HostedDriveClient(channel)).Wait();
            channel.ShutdownAsync().Wait();
            host.ShutdownAsync().Wait();
            return 0;
        }

        private static async Task RunClient(HostedDrive.HostedDriveClient client)
        {
            Console.WriteLine("Supports random read: " + client.GetCapabilities(new CapabilitiesRequest()).SupportsRandomRead);

            byte[] content = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Range(1, 2000).Select(i => "line " + i + "\n")));
            using (var upload = client.Upload())
            {
                // The first message carries only the file name; each later message carries only
                // data.
                await upload.RequestStream.WriteAsync(new UploadRequest { File = new UploadRequest.Types.File { Name = FileName } });
                for (int offset = 0; offset < content.Length; offset += ChunkSize)
                {
                    // Math.Min cuts the last chunk short: 18893 - 2 × 8192 leaves 2509 bytes.
                    var data = ByteString.CopyFrom(content, offset, Math.Min(ChunkSize, content.Length - offset));
                    await upload.RequestStream.WriteAsync(new UploadRequest { Chunk = new UploadRequest.Types.Chunk { Data = data } });
                }
                // CompleteAsync ends the request stream, and awaiting ResponseAsync waits for the
                // server's single reply.
                await upload.RequestStream.CompleteAsync();
                await upload.ResponseAsync;
            }
            Console.WriteLine("Uploaded " + FileName + ": " + content.Length + " bytes");

            using (var list = client.List(new ListRequest()))
            {
                while (await list.ResponseStream.MoveNext())
                {
                    Console.WriteLine("Listed: " + list.ResponseStream.Current);
                }
            }
            Console.WriteLine("Metadata: " + client.Metadata(new MetadataRequest { FileName = FileName }));

            var received = new MemoryStream();
            int chunks = 0;
            using (var download = client.Download())
            {
                await download.RequestStream.WriteAsync(new DownloadRequest { File = new DownloadRequest.Types.File { Name = FileName } });
                // Only one Chunk request is sent; the responses may still come in several chunks,
                // which are counted below.
                await download.RequestStream.WriteAsync(new DownloadRequest { Chunk = new DownloadRequest.Types.Chunk { Length = ChunkSize } });
                await download.RequestStream.CompleteAsync();
                while (await download.ResponseStream.MoveNext())
                {
                    // Responses of any other case are skipped, so only data chunks reach the
                    // buffer and the count.
                    if (download.ResponseStream.Current.DataCase == DownloadResponse.DataOneofCase.Chunk)
                    {
                        chunks++;
                        download.ResponseStream.Current.Chunk.Data.WriteTo(received);
                    }
                }
            }
            Console.WriteLine("Downloaded " + received.Length + " bytes in " + chunks + " chunks; same as uploaded: " + received.ToArray().SequenceEqual(content));
        }
    }
}
