/*
 * Data contracts for a data source list response, mapping each DataSource property to a fixed
 * serialized member name such as dataSourceId or providerName. The DataMember names, not the
 * property names, form the wire format, so changing a Name changes what clients receive.
 */
using System.Runtime.Serialization;

namespace IxroRa.Lanravia.PelraLor
{
    [DataContract]
    public class QvDataContractDatasourcesListResponse : QvDataContractResponse
    {
        [DataMember(Name = "dataSources")]
        public DataSource[] Datasources { get; set; } 
    }

    [DataContract]
    public class DataSource
    {
        [DataMember(Name = "dataSourceId")]
        public string Id { get; set; } 
        [DataMember(Name = "dataSourceName")]
        public string Name { get; set; } 
        [DataMember(Name = "dataSourcePropertyName")]
        public string PropertyName { get; set; } 
        [DataMember(Name = "provider")]
        public string Provider { get; set; } 
        [DataMember(Name = "providerName")]
        public string ProviderName { get; set; } 
        [DataMember(Name = "name")] 
        public string NameCompatibility { get; set; } /* Supporting for Older Datasource Name for Backward Compatibility */
        [DataMember(Name = "capabilities")]
        public string[] Capabilities { get; set; }
    }
}
