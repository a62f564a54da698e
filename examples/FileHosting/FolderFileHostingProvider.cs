using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Garvovex.Proto;
using Grpc.Core;
using IxroRa.Lanravia.PelraLor;

namespace FileHosting
{
    /// <summary>
    /// Serves the files of one local folder. Each transfer job is an open FileStream kept under
    /// its job id until JobComplete closes it. Names are reduced to their file name part, so no
    /// request reaches outside the folder.
    /// </summary>
    public class FolderFileHostingProvider : FileHostingProviderBase
    {
        private readonly string _folder;
        private readonly ConcurrentDictionary<Guid, FileStream> _jobs = new ConcurrentDictionary<Guid, FileStream>();

        public FolderFileHostingProvider(string folder)
        {
            _folder = folder;
        }

        public override bool RequestDownloadJob(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo, string fileName, out Guid downloadJobId)
        {
            downloadJobId = Guid.Empty;
            if (!File.Exists(PathOf(fileName)))
            {
                return false;
            }
            downloadJobId = Guid.NewGuid();
            _jobs[downloadJobId] = File.OpenRead(PathOf(fileName));
            return true;
        }

        public override bool RequestUploadJob(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo, string fileName, out Guid uploadJobId)
        {
            uploadJobId = Guid.NewGuid();
            _jobs[uploadJobId] = File.Create(PathOf(fileName));
            return true;
        }

        /// <summary>
        /// Fills the buffer unless the file ends first, since the base class takes a short read
        /// as the end of the file.
        /// </summary>
        public override void ReadByteRange(EngineCallContext engineCallContext, Guid downloadJobId, byte[] buffer, int startPosition, int bufferSize, out int bytesWritten)
        {
            FileStream stream = _jobs[downloadJobId];
            stream.Position = startPosition;
            bytesWritten = 0;
            int read;
            while (bytesWritten < bufferSize && (read = stream.Read(buffer, bytesWritten, bufferSize - bytesWritten)) > 0)
            {
                bytesWritten += read;
            }
        }

        public override void WriteByteRange(EngineCallContext engineCallContext, Guid uploadJobId, byte[] buffer)
        {
            _jobs[uploadJobId].Write(buffer, 0, buffer.Length);
        }

        public override bool JobComplete(Guid jobId, bool error, CancellationToken cancellationToken)
        {
            FileStream stream;
            if (_jobs.TryRemove(jobId, out stream))
            {
                stream.Dispose();
            }
            return true;
        }

        // No count of active jobs is kept, so there is nothing to decrement.
        public override void DecrementDownloadActiveJob(bool cancel, bool error)
        {
        }

        public override void DecrementUploadActiveJob(bool cancel, bool error)
        {
        }

        /// <summary>
        /// The base class's download ignores a Chunk's start, so reads are only sequential.
        /// </summary>
        public override Capabilities GetCapabilities(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo)
        {
            return new Capabilities { SupportsRandomRead = false };
        }

        public override FileMeta GetFileMetadata(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo, string fileName)
        {
            var file = new FileInfo(PathOf(fileName));
            if (!file.Exists)
            {
                throw new RpcException(new Status(StatusCode.NotFound, "No such file: " + fileName));
            }
            return Meta(file);
        }

        public override IEnumerable<ListItem> GetFileList(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo, string pathPattern)
        {
            return new DirectoryInfo(_folder).GetFileSystemInfos(string.IsNullOrEmpty(pathPattern) ? "*" : pathPattern)
                .Select(info => new ListItem { Name = info.Name, IsFolder = info is DirectoryInfo, Meta = info is FileInfo ? Meta((FileInfo)info) : null });
        }

        private string PathOf(string fileName)
        {
            return Path.Combine(_folder, Path.GetFileName(fileName));
        }

        /// <summary>
        /// LastUpdated is in milliseconds since 1970 (UTC).
        /// </summary>
        private static FileMeta Meta(FileInfo file)
        {
            return new FileMeta { Size = file.Length, LastUpdated = new DateTimeOffset(file.LastWriteTimeUtc).ToUnixTimeMilliseconds() };
        }
    }
}
