using Autofac.Features.AttributeFilters;

namespace Garvovex.Connectors.SDK.Common.Metadata
{
    public interface IConnectorMetadataService
    {
        ConnectorMetadata Metadata { get; }
    }

    public class ConnectorMetadataService : IConnectorMetadataService
    {
        /// <summary>
        /// The metadata is registered under a key, so the constructor asks for it by that key.
        /// </summary>
        public ConnectorMetadataService([KeyFilter("ConnectorMetadata")] ConnectorMetadata metadata)
        {
            Metadata = metadata;
        }

        public ConnectorMetadata Metadata { get; }
    }
}
