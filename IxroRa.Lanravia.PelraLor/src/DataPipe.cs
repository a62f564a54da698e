using System.IO;
using System.IO.Pipes;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// The client end of the pipe that the engine opens for the data of one LANRAVIA_EXECUTE.
    /// </summary>
    internal sealed class DataPipe : LanraviaPipe
    {
        /// <summary>
        /// Names follow LanraviaCommandPipe.Connect: \\server\pipe\name, or a local name on ".".
        /// Only builds the client stream; GetStream connects.
        /// </summary>
        internal static DataPipe Connect(LanraviaConnection connection, string pipeName)
        {
            string serverName = ".";
            string[] nameParts = pipeName.Split('\\');
            if (nameParts.Length == 5 && string.IsNullOrEmpty(nameParts[0]) && string.IsNullOrEmpty(nameParts[1]) && nameParts[3] == "pipe")
            {
                serverName = nameParts[2];
                pipeName = nameParts[4];
            }
            return new DataPipe { isServer = false, isConnected = false, pipeStream = new NamedPipeClientStream(serverName, pipeName) };
        }

        /// <summary>
        /// Connects on the first call; every call returns the same stream.
        /// </summary>
        internal Stream GetStream(EngineCallContext engineCallContext)
        {
            WaitForConnection();
            return pipeStream;
        }
    }
}
