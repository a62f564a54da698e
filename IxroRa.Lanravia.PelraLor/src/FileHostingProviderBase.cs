/*
 * Serves gRPC file transfers by turning streamed protobuf messages into calls on abstract job and
 * byte-range hooks that a subclass implements. Download reads a File message and opens a job
 * through RequestDownloadJob. It sends an empty header response, then on a Chunk message calls
 * ReadByteRange repeatedly and streams the bytes back until a short read marks the last chunk.
 * Upload opens a job the same way and passes each Chunk's bytes to WriteByteRange in arrival
 * order. Both keep the job id until their finally block, where JobComplete or the matching
 * Decrement method settles the active-job count.
 */
using Google.Protobuf;
using Grpc.Core;
using Grpc.HealthCheck;
using Garvovex.Proto;
using IxroRa.Lanravia.PelraLor.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace IxroRa.Lanravia.PelraLor {
	public abstract class FileHostingProviderBase : IFileHostingProvider {
		/// <summary>
		/// Upper bound in bytes on one response chunk, 64 KiB by default; it is protected, so
		/// subclasses can change it, and larger client requests are capped to it.
		/// </summary>
		protected long maxChunkSize = 64 * 1024; // default maximum Chunk data size to send in a gRPC response

		/// <summary>
		/// A false return becomes a NotFound status in the handlers; the job id it outputs is what
		/// the finally block later passes to JobComplete.
		/// </summary>
		public abstract bool RequestDownloadJob(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo, String fileName, out Guid downloadJobId);
		public abstract bool RequestUploadJob(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo, String fileName, out Guid uploadJobId);
		public abstract void ReadByteRange(EngineCallContext engineCallContext, Guid downloadJobId, Byte[] buffer, Int32 startPosition, int bufferSize, out int bytesWritten);
		public abstract void WriteByteRange(EngineCallContext engineCallContext, Guid uploadJobId, Byte[] buffer);
		/// <summary>
		/// The return value tells the handlers whether the active-job count was already settled;
		/// false makes them call the matching Decrement method with error set.
		/// </summary>
		public abstract bool JobComplete(Guid jobId, bool error, CancellationToken cancellationToken);
		public abstract void DecrementDownloadActiveJob(bool cancel, bool error);
		public abstract void DecrementUploadActiveJob(bool cancel, bool error);

		public abstract Capabilities GetCapabilities(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo);
		public abstract FileMeta GetFileMetadata(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo, string fileName);
		public abstract IEnumerable<ListItem> GetFileList(EngineCallContext engineCallContext, GrpcRawConnectionInfo rawConnectionInfo, string pathPattern);

		public virtual async Task Download(EngineCallContext engineCallContext, IAsyncStreamReader<DownloadRequest> requestStream, IServerStreamWriter<DownloadResponse> responseStream, CancellationToken cancellationToken) {
			Guid downloadJobId = Guid.Empty;
			bool error = false;

			try {
				String fileName = null;
				int fileStreamPosition = 0;
				int chunkCount = 0;
				byte[] byteArray = null;
				int chunkSize = 0;

				while (await requestStream.MoveNext(cancellationToken)) {
					DownloadRequest request = requestStream.Current;
					if (request.DataCase == DownloadRequest.DataOneofCase.File) {
						DownloadRequest.Types.File grpcFileRequest = request.File;
						fileName = grpcFileRequest.Name;
						GrpcRawConnectionInfo rawConnectionInfo = GrpcServiceUtils.GetConnectionInfoFromRequest(grpcFileRequest.Setup);
						bool foundFile = RequestDownloadJob(engineCallContext, rawConnectionInfo, fileName, out downloadJobId);
						if (!foundFile) {
							String errMsg = "No file metadatas found with user ID: " + engineCallContext.UserId + ", tenant ID: " + engineCallContext.TenantId + ", name: " + fileName; 
							throw new RpcException(new Status(StatusCode.NotFound, errMsg));
						}
						// send the download response header
						await responseStream.WriteAsync(new DownloadResponse {
							Response = new DownloadResponse.Types.Response {
							}
						});
					}
					else if (request.DataCase == DownloadRequest.DataOneofCase.Chunk) {
						bool isLast = false;
						// A Chunk needs the job opened by an earlier File message, so the order is
						// checked before any read.
						if (fileName == null) {
							String errMsg = "DownloadRequest stream items not recieved in the correct order.  Recieved a Chunk request before a File request.";
							throw new RpcException(new Status(StatusCode.InvalidArgument, errMsg));
						}
						try {
							long requestedChunkBytes = request.Chunk.Length;
							// Capping at maxChunkSize also keeps the int cast in range: a request
							// for 100000 bytes with the default cap gives 65536.
							int currentChunkSize = (int)(requestedChunkBytes > maxChunkSize ? maxChunkSize : requestedChunkBytes);
							// The buffer is reused across Chunk messages and reallocated only when
							// the effective size changes.
							if (byteArray == null || chunkSize != currentChunkSize) {
								chunkSize = currentChunkSize;
								byteArray = new byte[chunkSize];
							}
							while (!isLast) {
								int bytesWritten;

								if (chunkSize > 0) {
									ReadByteRange(engineCallContext, downloadJobId, byteArray, fileStreamPosition, chunkSize, out bytesWritten);
									// A read shorter than the buffer marks the end. With
									// 65536-byte chunks, a 150000-byte file yields 65536, 65536,
									// then 18928 marked last. A file of exactly 131072 bytes
									// yields two full chunks and then an empty last chunk, because
									// only the third read comes back short.
									isLast = (bytesWritten < chunkSize);
								} else {
									// no data to read, just return an empty chunk
									bytesWritten = 0; 
									// With a zero size, every read would count as full and the
									// loop would never end, so it stops at once with one empty
									// chunk.
									isLast = true;
								}

								// On cancellation the bytes just read are not sent; the finally
								// block later turns the cancelled token into a Cancelled status.
								if (cancellationToken.IsCancellationRequested) {
									break;
								}

								// Only the first bytesWritten bytes of the shared buffer go into
								// the message, so bytes left over from an earlier, longer read are
								// not sent; the position advances only after the write succeeds.
								using (MemoryStream memStream = new MemoryStream(byteArray, 0, bytesWritten)) {
									await responseStream.WriteAsync(new DownloadResponse {
										Chunk = new DownloadResponse.Types.Chunk {
											Data = ByteString.CopyFrom(memStream.ToArray()), Last = isLast
										}
									});
									fileStreamPosition += bytesWritten;
									LanraviaLogger.Debug($"gRPC FileHostingProvider - Write Chunk #{++chunkCount} Complete (bytes: {memStream.Length})");
								}

								if (isLast) {
									break;
								}
							}
						}
						catch (RpcException) {
							throw;
						}
						catch (Exception ex) {
							String errMsg = $"Exception in writing response chunk for download: {ex.Message}";
							LanraviaLogger.Error(errMsg, ex);
							throw new RpcException(new Status(StatusCode.Internal, errMsg));
						}

						// One Chunk request drives the whole file, so the call ends after the last
						// chunk without reading more client messages.
						if (isLast) {
							return;
						}

					}
					else {
						String errMsg = $"Unexpected DownloadRequest stream item type: {request.DataCase}"; 
						throw new RpcException(new Status(StatusCode.InvalidArgument, errMsg));
					}
				}
			}
			catch (RpcException) {
				error = true;
				throw;
			}
			catch (Exception ex) {
				error = true;
				String errMsg = $"Exception in handling response stream for download: {ex.Message}";
				LanraviaLogger.Error(errMsg, ex);
				throw new RpcException(new Status(StatusCode.Internal, errMsg));
			}
			finally {
				// Stays false when no job id was issued, for example when the stream ended before
				// any File message, so the count is still decremented below.
				bool jobCompleteIncremented = false;
				try { 
					if(downloadJobId != Guid.Empty) {
						jobCompleteIncremented = JobComplete(downloadJobId, error, cancellationToken);
					}
				}
				catch (RpcException) {
					// A failing JobComplete counts as having settled the count, which avoids a
					// second decrement; its RpcException surfaces only when the caller has not
					// cancelled.
					jobCompleteIncremented = true;
					if (!cancellationToken.IsCancellationRequested) {
						throw;
					}
				}
				catch (Exception ex) {
					// Other failures are logged and swallowed, so the outcome of the transfer
					// itself is kept.
					jobCompleteIncremented = true;
					LanraviaLogger.Error($"Unexpected Exception while completing job for download: {ex.Message}", ex);
				}
				finally {
					// ensure that jobs remaining are always decremented
					if (!jobCompleteIncremented) {
						DecrementDownloadActiveJob(cancellationToken.IsCancellationRequested, true);
					}
				}

				// Thrown from finally, this replaces any earlier exception or normal return once
				// the token is cancelled.
				if (cancellationToken.IsCancellationRequested) {
					throw new RpcException(new Status(StatusCode.Cancelled, "The download request was cancelled by the caller"));
				}
			}
		}

		/// <summary>
		/// Unlike Download, this returns a single empty response, and only after the client closes
		/// its stream.
		/// </summary>
		public virtual async Task<UploadResponse> Upload(EngineCallContext engineCallContext, IAsyncStreamReader<UploadRequest> requestStream, CancellationToken cancellationToken) {
			Guid uploadJobId = Guid.Empty;
			bool error = false;

			try {
				String fileName = null;
				int chunkCount = 0;

				// this is gRPC request streaming, and we loop until the client is finished sending requests
				while (await requestStream.MoveNext(cancellationToken)) {
					UploadRequest request = requestStream.Current;

					// the first message should be "File", followed by 0 or more "Chunk" messages
					if (request.DataCase == UploadRequest.DataOneofCase.File) {
						UploadRequest.Types.File grpcFileRequest = request.File;
						fileName = grpcFileRequest.Name;

						GrpcRawConnectionInfo rawConnectionInfo = GrpcServiceUtils.GetConnectionInfoFromRequest(grpcFileRequest.Setup);
						bool foundFile = RequestUploadJob(engineCallContext, rawConnectionInfo, fileName, out uploadJobId);
						if (!foundFile) {
							String errMsg = "No file metadatas found with user ID: " + engineCallContext.UserId + ", tenant ID: " + engineCallContext.TenantId + ", name: " + fileName;
							throw new RpcException(new Status(StatusCode.NotFound, errMsg));
						}
					}
					else if (request.DataCase == UploadRequest.DataOneofCase.Chunk) {
						if (fileName == null) {
							String errMsg = "UploadRequest stream items not recieved in the correct order.  Recieved a Chunk request before a File request.";
							throw new RpcException(new Status(StatusCode.InvalidArgument, errMsg));
						}

						try {
							// WriteByteRange gets no offset, so the order of calls carries the
							// only position information; any exception here, an RpcException
							// included, becomes Internal.
							WriteByteRange(engineCallContext, uploadJobId, request.Chunk.Data.ToByteArray());
							LanraviaLogger.Debug($"gRPC FileHostingProvider - Read Chunk #{++chunkCount} Complete (bytes: {request.Chunk.Data.Length})");
						}
						catch (Exception ex) {
							String errMsg = $"Exception in reading response chunk for upload: {ex.Message}";
							LanraviaLogger.Error(errMsg, ex);
							throw new RpcException(new Status(StatusCode.Internal, errMsg));
						}
					}
					else {
						String errMsg = $"Unexpected UploadRequest stream item type: {request.DataCase}"; 
						throw new RpcException(new Status(StatusCode.InvalidArgument, errMsg));
					}
				}
			}
			catch (RpcException) {
				error = true;
				throw;
			}
			catch (Exception ex) {
				error = true;
				String errMsg = $"Exception in handling response stream for upload: {ex.Message}";
				LanraviaLogger.Error(errMsg, ex);
				throw new RpcException(new Status(StatusCode.Internal, errMsg));
			}
			finally {
				// Completion follows the same rules as in Download: the error flag goes to
				// JobComplete, Decrement runs when it did not settle the count, and a cancelled
				// token ends in Cancelled.
				bool jobCompleteIncremented = false;
				try { 
					if(uploadJobId != Guid.Empty) {
						jobCompleteIncremented = JobComplete(uploadJobId, error, cancellationToken);
					}
				}
				catch (RpcException) {
					jobCompleteIncremented = true;
					if (!cancellationToken.IsCancellationRequested) {
						throw;
					}
				}
				catch (Exception ex) {
					jobCompleteIncremented = true;
					LanraviaLogger.Error($"Unexpected Exception while completing job for upload: {ex.Message}", ex);
				}
				finally {
					// ensure that jobs remaining are always decremented
					if (!jobCompleteIncremented) {
						DecrementUploadActiveJob(cancellationToken.IsCancellationRequested, true);
					}
				}

				if (cancellationToken.IsCancellationRequested) {
					throw new RpcException(new Status(StatusCode.Cancelled, "The upload request was cancelled by the caller"));
				}
			}

			// return empty response
			return new UploadResponse {
			};

		}
	}
}
