using System;
using System.Linq;
using Grpc.Core;

namespace IxroRa.Lanravia.PelraLor
{
    public static class EngineCallContextFactory
    {
        /// <summary>
        /// A pipe request carries no engine identifiers, so only a new RequestGuid is set.
        /// </summary>
        public static EngineCallContext Create(LanraviaRequest request)
        {
            return new EngineCallContext { RequestGuid = Guid.NewGuid().ToString() };
        }

        /// <summary>
        /// Takes each value from the gRPC request header of the same name; absent headers give null.
        /// </summary>
        public static EngineCallContext Create(ServerCallContext context)
        {
            return new EngineCallContext
            {
                ReloadId = GetHeader(context, "reload-id"),
                TenantId = GetHeader(context, "tenant-id"),
                UserIdType = GetHeader(context, "user-id-type"),
                UserId = GetHeader(context, "user-id"),
                EngineSessionId = GetHeader(context, "engine-session-id"),
                AppId = GetHeader(context, "app-id"),
                RequestGuid = GetHeader(context, "request-guid")
            };
        }

        private static string GetHeader(ServerCallContext context, string key)
        {
            var entry = context.RequestHeaders.FirstOrDefault(header => header.Key == key);
            return entry == null ? null : entry.Value;
        }
    }
}
