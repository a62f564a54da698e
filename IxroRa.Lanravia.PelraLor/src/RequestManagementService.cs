/*
 * Counts active long-running requests of three kinds under one lock and derives admission limits
 * from configuration. Callers pair RegisterRequest and UnregisterRequest around each request and
 * consult AtCapacity or AtAdditionalFileTransferCapacity first. Once RequestShutdown is called,
 * both report full, and IsShutdownCleanupComplete turns true when every count is zero.
 */
namespace IxroRa.Lanravia.PelraLor {

	public class RequestManagementService {

		private readonly GrpcConfigInfo grpcConfigInfo;

		private int activeGetDataCount = 0;
		private int activeFileDownloadCount = 0;
		private int activeFileUploadCount = 0;
		private readonly System.Object requestCountLockObject = new System.Object();

		public int ActiveReloadCount {
			get { return (activeGetDataCount + activeFileDownloadCount + activeFileUploadCount); }
		}
		public int MaxActiveReloads {
			get { return grpcConfigInfo.MaxActiveReloads; }
		}
		public bool IsShutdownRequested { get; private set; } = false;
		public bool IsShutdownCleanupComplete {
			get { return IsShutdownRequested && ActiveReloadCount == 0; }
		}
		public bool AtCapacity {
			get {
				if (IsShutdownRequested) {
					return true;
				}
				// A MaxActiveReloads of zero or less means no limit. Example: with a limit of 4,
				// two GetData calls plus two downloads reach capacity.
				return (grpcConfigInfo.MaxActiveReloads > 0 && ActiveReloadCount >= grpcConfigInfo.MaxActiveReloads);
			}
		}
		public bool AtAdditionalFileTransferCapacity {
			get {
				if (IsShutdownRequested) {
					return true;
				}

				// File transfers may exceed the shared limit by the allowance, less the slots
				// GetData occupies; an allowance of zero leaves no extra room. Example: allowance
				// 2, limit 4 and 3 GetData calls give 2 + 4 - 3 = 3, so the third registered
				// transfer makes this true.
				return (grpcConfigInfo.FileTransferAboveMaxAllowance == 0 || (activeFileDownloadCount + activeFileUploadCount) >= grpcConfigInfo.FileTransferAboveMaxAllowance + this.MaxActiveReloads - activeGetDataCount);
			}
		}

		public RequestManagementService(GrpcConfigInfo grpcConfigInfo) {
			this.grpcConfigInfo = grpcConfigInfo;
		}

		public void RegisterRequest(LongLivedRequestType requestType) {
			lock (requestCountLockObject) {
				if (requestType == LongLivedRequestType.GetData) {
					this.activeGetDataCount += 1;
				}
				else if (requestType == LongLivedRequestType.FileDownload) {
					this.activeFileDownloadCount += 1;
				}
				else if (requestType == LongLivedRequestType.FileUpload) {
					this.activeFileUploadCount += 1;
				}
				else {
					// Unknown types change no count and are only logged.
					Logging.LanraviaLogger.Warn($"Ignoring register request for type {requestType}");
				}
			}
		}

		public void UnregisterRequest(LongLivedRequestType requestType) {
			lock (requestCountLockObject) {
				if (requestType == LongLivedRequestType.GetData) {
					this.activeGetDataCount -= 1;
				}
				else if (requestType == LongLivedRequestType.FileDownload) {
					this.activeFileDownloadCount -= 1;
				}
				else if (requestType == LongLivedRequestType.FileUpload) {
					this.activeFileUploadCount -= 1;
				}
				else {
					Logging.LanraviaLogger.Warn($"Ignoring unregister request for type {requestType}");
				}
			}
		}

		public void RequestShutdown() {
			// Nothing in this class clears the flag, so shutdown cannot be undone here.
			this.IsShutdownRequested = true;
		}

		public int GetActiveRequests(LongLivedRequestType requestType) {
			int count = 0;

			if (requestType == LongLivedRequestType.GetData) {
				count = this.activeGetDataCount;
			}
			else if (requestType == LongLivedRequestType.FileDownload) {
				count = this.activeFileDownloadCount;
			}
			else if (requestType == LongLivedRequestType.FileUpload) {
				count = this.activeFileUploadCount;
			}

			return count;
		}
	}
}
