/*
 * Copies the connection fields of a HostedDrive Setup message into the GrpcRawConnectionInfo that
 * providers receive, one field to one property, with no checks or defaults.
 */
using Garvovex.Proto;

namespace IxroRa.Lanravia.PelraLor
{
    public static class GrpcServiceUtils
    {
        /// <summary>
        /// A missing Setup gives an empty connection info.
        /// </summary>
        public static GrpcRawConnectionInfo GetConnectionInfoFromRequest(Setup setup)
        {
            if (setup == null)
            {
                return new GrpcRawConnectionInfo();
            }
            // Values are copied as given, so an empty string in the Setup stays empty here.
            return new GrpcRawConnectionInfo
            {
                Config = setup.Config,
                ReloadId = setup.ReloadId,
                AppId = setup.AppId,
                User = setup.User,
                Password = setup.Password,
                SpaceId = setup.SpaceId
            };
        }
    }
}
