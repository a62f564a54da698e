/*
 * Severity levels rising from Debug 0 to Fatal 4.
 */
namespace IxroRa.Lanravia.PelraLor.Logging
{
    public enum LoggingLevel
    {
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4
    }
}
