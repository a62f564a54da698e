using System.IO;
using System.Xml.Linq;

namespace Garvovex.Connectors.SDK.Common.Metadata
{
    public static class ConnectorMetadataFactory
    {
        /// <summary>
        /// Reads &lt;ConnectorMetadata&gt; with Name, Version, Developer and CustomCaption elements;
        /// a missing element gives null.
        /// </summary>
        public static ConnectorMetadata Create(Stream stream)
        {
            XElement root = XDocument.Load(stream).Root;
            return new ConnectorMetadata
            {
                Name = (string)root.Element("Name"),
                Version = (string)root.Element("Version"),
                Developer = (string)root.Element("Developer"),
                CustomCaption = (string)root.Element("CustomCaption")
            };
        }
    }
}
