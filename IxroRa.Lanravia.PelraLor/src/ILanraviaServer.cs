/*
 * Declares a server entry point. Run and RunStandalone start it with a parent string and a pipe
 * name. The other members build connection strings, select statements and connections, and answer
 * JSON requests by method name.
 */
namespace IxroRa.Lanravia.PelraLor
{

    public interface ILanraviaServer
    {
        /// <summary>
        /// pipeName is the same name that LanraviaLogger later writes as PipeName.
        /// </summary>
        void Run(string parentString, string pipeName);
        void RunStandalone(string parentString, string pipeName, string connectString, string targetPath,
            string standaloneQuery);
        bool WildcardSelectionAllowed { get; }
        string CustomCaption { get; }
        string CreateConnectionString();
        string CreateSelectStatement(LanraviaConnection connection);
        string HandleJsonRequest(string method, string[] userParameters,
            LanraviaConnection connection);
        LanraviaConnection CreateConnection();
    }
}
