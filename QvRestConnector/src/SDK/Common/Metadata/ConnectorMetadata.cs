namespace Garvovex.Connectors.SDK.Common.Metadata
{
    /// <summary>
    /// What the connector says about itself; CustomCaption also offers LANRAVIA_EDIT_SELECT.
    /// </summary>
    public class ConnectorMetadata
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string Developer { get; set; }

        public string CustomCaption { get; set; }
    }
}
