/*
 * Holds the state and outcome of one GetData run, which AdditionalInfoHelper turns into log
 * fields. The constructor sets State and Result to NotStarted and creates Progress, so code
 * reading the row and byte counters needs no null check.
 */
using System.Runtime.Serialization;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// The state and outcome of one GetData execution, reported through Summary.
    /// </summary>
    public class ExecuteInfo
    {
        public ExecuteInfo()
        {
            State = ExecuteState.NotStarted;
            // This has to be set explicitly because ExecuteResult.NotStarted is -1: a default
            // ExecuteResult would be 0, which is Incomplete.
            Result = ExecuteResult.NotStarted;
            Progress = new ExecuteProgress();
        }

        public string DataSourceId { get; set; }
        public ExecuteState State { get; set; }
        public ExecuteResult Result { get; set; }
        public int ColumnCount { get; set; }
        public string StartTimeString { get; set; }
        public string EndTimeString { get; set; }
        public string Error { get; set; }
        public ExecuteProgress Progress { get; set; }
    }

    public class ExecuteProgress
    {
        /// <summary>
        /// Both counters start at zero and are logged through ToString as the RowsRead and
        /// BytesRead fields.
        /// </summary>
        public ulong RowsRead { get; set; }
        public ulong BytesRead { get; set; }
    }

    [DataContract]
    public enum ExecuteResult
    {
        /// <summary>
        /// Each EnumMember value repeats the member name, so the serialized text matches what
        /// ToString returns.
        /// </summary>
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

    public enum ExecuteState
    {
        /// <summary>
        /// NotStarted is 0 here, unlike ExecuteResult, so a default ExecuteState already means
        /// NotStarted.
        /// </summary>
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
