/*
 * Result codes numbered in declaration order, up to LANRAVIA_UNKNOWN_ERROR at 11. A code inserted
 * anywhere before the end shifts every value after it.
 */
namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// LANRAVIA_OK is 0, so default(LanraviaResult) means success.
    /// </summary>
    public enum LanraviaResult
    {
        LANRAVIA_OK,
        LANRAVIA_UNKNOWN_COMMAND,
        LANRAVIA_UNSUPPORTED_COMMAND,
        LANRAVIA_UNEXPECTED_COMMAND,
        LANRAVIA_SYNTAX_ERROR,
        LANRAVIA_CONNECT_ERROR,
        LANRAVIA_TABLE_NOT_FOUND,
        LANRAVIA_FIELD_NOT_FOUND,
        LANRAVIA_PIPE_ERROR,
        LANRAVIA_UNEXPECTED_END_OF_DATA,
        LANRAVIA_CANCEL,
        LANRAVIA_UNKNOWN_ERROR
    }
}
