/*
 * Commands numbered implicitly from LANRAVIA_CONNECT = 0, so inserting or reordering members
 * changes every later value.
 */
namespace IxroRa.Lanravia.PelraLor
{
    public enum LanraviaCommand
    {
        LANRAVIA_CONNECT,
        LANRAVIA_DISCONNECT,
        LANRAVIA_TERMINATE,
        LANRAVIA_EDIT_CONNECT,
        LANRAVIA_EDIT_SELECT,
        LANRAVIA_EXECUTE,
        LANRAVIA_PROGRESS,
        LANRAVIA_ABORT,
        LANRAVIA_GENERIC_COMMAND,
        LANRAVIA_GET_EXECUTE_ERROR,
        LANRAVIA_EXECUTE_STANDALONE
    }
}
