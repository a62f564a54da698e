namespace Garvovex.Connectors.SDK.Common.Logging
{
    public enum StandardL4NAppenders
    {
        /// <summary>JSON lines at Debug and above in a rolling file.</summary>
        DebugSysRoll,

        /// <summary>Warnings and errors in the system event log.</summary>
        WindEventLog
    }
}
