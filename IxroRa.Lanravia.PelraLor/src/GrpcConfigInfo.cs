namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Settings of the gRPC host. A MaxActiveReloads of zero or less means no limit.
    /// </summary>
    public class GrpcConfigInfo
    {
        public int Port { get; set; }
        public int MaxActiveReloads { get; set; }
        public int FileTransferAboveMaxAllowance { get; set; }
    }
}
