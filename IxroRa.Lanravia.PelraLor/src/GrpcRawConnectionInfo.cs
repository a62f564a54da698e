namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// The values of a file hosting Setup message, handed to an IFileHostingProvider.
    /// </summary>
    public class GrpcRawConnectionInfo
    {
        public string Config { get; set; }
        public string ReloadId { get; set; }
        public string AppId { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string SpaceId { get; set; }
    }
}
