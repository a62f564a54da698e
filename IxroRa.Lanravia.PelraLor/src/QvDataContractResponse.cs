using System.Runtime.Serialization;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// DTO for qTable and qFields
    /// </summary>
    [DataContract]
    public class QvDataContractResponse
    {}

    /// <summary>
    /// Response that carries only a message text.
    /// </summary>
    [DataContract]
    public class Info : QvDataContractResponse
    {
        [DataMember(Name = "qMessage")] public string qMessage { get; set; }
    }
}
