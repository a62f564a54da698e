using System;
using Garvovex.Connectors.SDK.Common.Services;
using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.Rest.Services
{
    public class RestTestConnectionService : ITestConnectionService
    {
        /// <summary>
        /// Fetches the document; a failure is reported in the message rather than thrown.
        /// </summary>
        public Info TestConnection(LanraviaConnection connection)
        {
            try
            {
                connection.Init();
                return new Info { qMessage = "Connection succeeded." };
            }
            catch (Exception ex)
            {
                return new Info { qMessage = "Connection failed: " + ex.Message };
            }
        }
    }
}
