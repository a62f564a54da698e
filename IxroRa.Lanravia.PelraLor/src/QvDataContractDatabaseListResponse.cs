/*
 * Data contracts for a database list response: a serialized qDatabases array whose items each
 * carry only a qName.
 */
using System.Runtime.Serialization;

namespace IxroRa.Lanravia.PelraLor
{
    [DataContract]
    public class QvDataContractDatabaseListResponse : QvDataContractResponse
    {
        [DataMember(Name = "qDatabases")]
        public Database[] qDatabases { get; set; } 
    }

    [DataContract]
    public class Database
    {
        [DataMember(Name = "qName")]
        public string qName { get; set; } 
        
    }
}
