/*
 * Answers the engine's JSON requests for one connection. The table and field lists come from the
 * connection's own tables after it refetches the document, while the connection test goes to the
 * injected service. Each reply is serialized with LanraviaServer.ToJson.
 */
using System;
using Garvovex.Connectors.SDK.Common.JSON;
using Garvovex.Connectors.SDK.Common.Services;
using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.Rest.JSON
{
    public class JsonRequestHandler : IJsonRequestHandler
    {
        private readonly ITestConnectionService _testConnectionService;

        public JsonRequestHandler(ITestConnectionService testConnectionService)
        {
            _testConnectionService = testConnectionService;
        }

        /// <summary>
        /// getTables, getFields (the table is the first user parameter) and testConnection. The
        /// server has set MParameters only after its Init, so the document is fetched here.
        /// </summary>
        public string Handle(string method, string[] userParameters, LanraviaConnection connection)
        {
            switch (method)
            {
                case "getTables":
                    connection.Init();
                    return LanraviaServer.ToJson(new QvDataContractTableListResponse { qTables = connection.MTables });
                case "getFields":
                    connection.Init();
                    // An empty parameter array throws IndexOutOfRangeException here, before the
                    // not-found check below can run.
                    LanraviaTable table = connection.FindTable(userParameters[0], connection.MTables);
                    if (table == null)
                    {
                        throw new ArgumentException("Table not found: " + userParameters[0]);
                    }
                    return LanraviaServer.ToJson(new QvDataContractFieldListResponse { qFields = table.Fields });
                case "testConnection":
                    // No Init here: RestTestConnectionService calls Init itself and returns a
                    // failure as the message instead of throwing.
                    return LanraviaServer.ToJson(_testConnectionService.TestConnection(connection));
                default:
                    return "";
            }
        }
    }
}
