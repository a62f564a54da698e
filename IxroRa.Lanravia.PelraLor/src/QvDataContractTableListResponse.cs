/*
 * Response contract that carries a table list under the serialized member name qTables.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IxroRa.Lanravia.PelraLor
{
	[DataContract]
	public class QvDataContractTableListResponse : QvDataContractResponse
	{
		[DataMember(Name = "qTables")]
		public List<LanraviaTable> qTables { get; set; }
	}
}
