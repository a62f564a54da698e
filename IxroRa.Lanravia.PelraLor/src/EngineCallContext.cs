namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Identifies the engine call that a log entry or a file transfer belongs to. Values that the
    /// engine did not send stay null.
    /// </summary>
    public class EngineCallContext
    {
        /// <summary>
        /// Used while no request is in scope, for example before the first packet is read.
        /// </summary>
        public static readonly EngineCallContext UnavailableEngineCallContext = new EngineCallContext();

        public string ReloadId { get; set; }
        public string TenantId { get; set; }
        public string UserIdType { get; set; }
        public string UserId { get; set; }
        public string EngineSessionId { get; set; }
        public string AppId { get; set; }
        public string RequestGuid { get; set; }

        /// <summary>
        /// Example: "ReloadId=r1 TenantId=t1 UserIdType= UserId=u1 EngineSessionId= AppId=a1 RequestGuid=g1".
        /// </summary>
        public string GetLogInfoSummary()
        {
            return string.Format("ReloadId={0} TenantId={1} UserIdType={2} UserId={3} EngineSessionId={4} AppId={5} RequestGuid={6}",
                ReloadId, TenantId, UserIdType, UserId, EngineSessionId, AppId, RequestGuid);
        }
    }
}
