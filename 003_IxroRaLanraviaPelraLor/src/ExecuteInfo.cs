using System.Runtime.Serialization;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// NotStarted is -1, so default(ExecuteResult) is Incomplete, not NotStarted.
    /// </summary>
    [DataContract]
    public enum ExecuteResult
    {
        [EnumMember(Value = "NotStarted")]
        NotStarted = -1,
        [EnumMember(Value = "Incomplete")]
        Incomplete = 0,
        [EnumMember(Value = "Success")]
        Success,
        [EnumMember(Value = "Cancel")]
        Cancel,
        [EnumMember(Value = "Error")]
        Error
    };

    /// <summary>
    /// The members follow the order of a reload. The EnumMember value spelling must stay as it is,
    /// because serialized output uses these strings.
    /// </summary>
    public enum ExecuteState
    {
        [EnumMember(Value = "NotStarted")]
        NotStarted = 0,
        [EnumMember(Value = "IntializeConnection")]
        IntializeConnection,
        [EnumMember(Value = "GettingTableHeaders")]
        GettingTableHeaders,
        [EnumMember(Value = "SendingTableHeaders")]
        SendingTableHeaders,
        [EnumMember(Value = "TableHeadersSent")]
        TableHeadersSent,
        [EnumMember(Value = "GettingRows")]
        GettingRows,
        [EnumMember(Value = "RowsSent")]
        RowsSent,
        [EnumMember(Value = "Complete")] 
        Complete
    };
}
