/*
 * Checks the counting rules of RequestManagementService. Service builds one from a maximum and a
 * file-transfer allowance, then registers the given active requests. AtCapacity counts active
 * requests of every type against MaxActiveReloads, and a maximum of 0 means no limit.
 * AtAdditionalFileTransferCapacity lets file transfers go past the maximum by the allowance.
 * RequestShutdown makes both checks report full, and cleanup is complete once nothing is active.
 */
using Xunit;

namespace IxroRa.Lanravia.PelraLor.Tests
{
    public class RequestManagementServiceTests
    {
        private static RequestManagementService Service(int maxActiveReloads, int allowance, params LongLivedRequestType[] active)
        {
            var service = new RequestManagementService(new GrpcConfigInfo { MaxActiveReloads = maxActiveReloads, FileTransferAboveMaxAllowance = allowance });
            foreach (var type in active)
            {
                service.RegisterRequest(type);
            }
            return service;
        }

        [Fact]
        public void AtCapacityCountsEveryTypeAndZeroMeansNoLimit()
        {
            // One GetData and one FileUpload together reach the maximum of 2, so both types count.
            // Removing one leaves 1, which is below 2.
            var service = Service(2, 1, LongLivedRequestType.GetData, LongLivedRequestType.FileUpload);
            Assert.True(service.AtCapacity);
            service.UnregisterRequest(LongLivedRequestType.FileUpload);
            Assert.False(service.AtCapacity);

            // Two active requests with a maximum of 0 still do not reach capacity.
            Assert.False(Service(0, 1, LongLivedRequestType.GetData, LongLivedRequestType.GetData).AtCapacity);
        }

        [Fact]
        public void FileTransfersMayExceedTheLimitByTheAllowance()
        {
            // Max 4, allowance 2, one GetData: transfers are full at 5.
            var service = Service(4, 2, LongLivedRequestType.GetData, LongLivedRequestType.FileDownload, LongLivedRequestType.FileDownload,
                LongLivedRequestType.FileUpload, LongLivedRequestType.FileUpload);
            Assert.False(service.AtAdditionalFileTransferCapacity);
            service.RegisterRequest(LongLivedRequestType.FileDownload);
            // The third download makes six active requests, five of them transfers, so transfers
            // are now full.
            Assert.True(service.AtAdditionalFileTransferCapacity);

            // An allowance of 0 reports full even with nothing active, so no transfers are
            // admitted.
            Assert.True(Service(4, 0).AtAdditionalFileTransferCapacity);
        }

        [Fact]
        public void ShutdownFillsCapacityAndCompletesWhenNothingIsActive()
        {
            var service = Service(0, 5, LongLivedRequestType.GetData);
            service.RequestShutdown();
            // After RequestShutdown both checks are true, even though a maximum of 0 would
            // otherwise mean no limit.
            Assert.True(service.AtCapacity);
            Assert.True(service.AtAdditionalFileTransferCapacity);
            Assert.False(service.IsShutdownCleanupComplete);

            service.UnregisterRequest(LongLivedRequestType.GetData);
            // Cleanup completes only when the last active request is unregistered.
            Assert.True(service.IsShutdownCleanupComplete);
        }
    }
}
