using System;
using System.IO;
using System.Net;
using System.Text;
using Garvovex.Connectors.Rest.Logging;
using Garvovex.Connectors.SDK.Common.Factories;
using Garvovex.Connectors.SDK.Common.Source;
using IxroRa.Lanravia.PelraLor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Garvovex.Connectors.Rest
{
    /// <summary>
    /// A connection to one JSON document at the url of the connection string (keys url, userid,
    /// password; other keys are ignored).
    /// </summary>
    public class RestConnectorSourceConnection : LanraviaConnection, ISourceConnection
    {
        private readonly ISourceMetadataService _metadataService;
        private readonly IConnectorSourceDataReaderFactory _readerFactory;

        public RestConnectorSourceConnection(ISourceMetadataService metadataService, IConnectorSourceDataReaderFactory readerFactory)
        {
            _metadataService = metadataService;
            _readerFactory = readerFactory;
        }

        /// <summary>
        /// Fetches the document and finds its tables. Does nothing while MParameters is null: the
        /// JsonRequest path calls Init before it sets them, and its handler calls Init again.
        /// </summary>
        public override void Init()
        {
            if (MParameters == null)
            {
                return;
            }
            string url = Parameter("url");
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentException("The connection string has no url.");
            }

            JToken document = Fetch(url, Parameter("userid"), Parameter("password"));
            MTables = _metadataService.GetTables(document);
            foreach (LanraviaTable table in MTables)
            {
                table.GetRows = () => _readerFactory.GetRows(document, table);
            }
        }

        private string Parameter(string name)
        {
            string value;
            return MParameters.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// HTTP GET with Basic authentication when a user id is given. Dates stay text, as in the
        /// document.
        /// </summary>
        private static JToken Fetch(string url, string userId, string password)
        {
            RestLogger.Debug("GET " + url);
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                if (!string.IsNullOrEmpty(userId))
                {
                    string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(userId + ":" + password));
                    client.Headers[HttpRequestHeader.Authorization] = "Basic " + credentials;
                }
                using (var reader = new JsonTextReader(new StringReader(client.DownloadString(url))) { DateParseHandling = DateParseHandling.None })
                {
                    return JToken.ReadFrom(reader);
                }
            }
        }
    }
}
