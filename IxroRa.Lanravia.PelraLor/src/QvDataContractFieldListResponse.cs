/*
 * Response contract that carries a field list under the serialized name qFields.
 */
using System.Runtime.Serialization;

namespace IxroRa.Lanravia.PelraLor
{
	[DataContract]
	public class QvDataContractFieldListResponse : QvDataContractResponse
	{
		[DataMember(Name = "qFields")]
		public LanraviaField[] qFields { get; set; }
	}
}
