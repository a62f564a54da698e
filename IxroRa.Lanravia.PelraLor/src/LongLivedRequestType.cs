/*
 * Kinds of long-lived request, with None as the zero default.
 */
namespace IxroRa.Lanravia.PelraLor
{
    public enum LongLivedRequestType
    {
        None = 0,
        GetData = 1,
        FileDownload = 2,
        FileUpload = 3
    }
}
