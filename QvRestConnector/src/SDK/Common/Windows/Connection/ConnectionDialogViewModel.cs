/*
 * Holds the connection dialog's values: a title copied once from the metadata that Autofac
 * supplies under the key ConnectorMetadata, and the URL, user and password, which stay null until
 * set.
 */
using Autofac.Features.AttributeFilters;
using Garvovex.Connectors.SDK.Common.Metadata;

namespace Garvovex.Connectors.SDK.Common.Windows.Connection
{
    /// <summary>
    /// What the connection dialog asks for.
    /// </summary>
    public class ConnectionDialogViewModel
    {
        public ConnectionDialogViewModel([KeyFilter("ConnectorMetadata")] ConnectorMetadata metadata)
        {
            Title = metadata.Name;
        }

        public string Title { get; }

        public string Url { get; set; }

        public string UserId { get; set; }

        public string Password { get; set; }
    }
}
