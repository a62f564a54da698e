// A plain stand-in for the engine (the host program that starts connectors): owns the command
// pipe, starts the connector and sends it commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using IxroRa.Lanravia.PelraLor;

namespace EngineStandIn
{
    /// <summary>
    /// One connector process and its command pipe. Packets are framed as LanraviaCommandPipe
    /// frames them: 4-byte big-endian length (XML bytes + 1), the XML, a zero byte.
    /// </summary>
    public sealed class EngineSession : IDisposable
    {
        private const int WaitMilliseconds = 60000;
        private NamedPipeServerStream _pipe;
        private Process _process;

        public string PipeName { get; private set; }

        /// <summary>
        /// Creates the command pipe and starts the connector with the arguments "0 pipeName"
        /// (through mono when this runs under Mono); env adds environment variables.
        /// </summary>
        public static EngineSession Start(string connectorExe, IDictionary<string, string> env = null)
        {
            string pipeName = "engine_" + Guid.NewGuid().ToString("N");
            var session = new EngineSession { PipeName = pipeName, _pipe = new NamedPipeServerStream(pipeName) };
            bool mono = Type.GetType("Mono.Runtime") != null;
            string args = "0 " + pipeName;
            var info = new ProcessStartInfo(mono ? "mono" : connectorExe, mono ? "\"" + connectorExe + "\" " + args : args) { UseShellExecute = false };
            foreach (var pair in env ?? new Dictionary<string, string>())
            {
                info.EnvironmentVariables[pair.Key] = pair.Value;
            }
            session._process = Process.Start(info);
            Task connecting = session._pipe.WaitForConnectionAsync();
            for (int waited = 0; !connecting.Wait(100); waited += 100)
            {
                if (session._process.HasExited || waited > WaitMilliseconds)
                {
                    session.Dispose();
                    throw new TimeoutException("The connector exited or did not connect to " + pipeName);
                }
            }
            return session;
        }

        public LanraviaReply Send(LanraviaCommand command, params string[] parameters)
        {
            var request = new LanraviaRequest { Command = command, Parameters = parameters };
            var xml = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { Encoding = Encoding.UTF8, CloseOutput = false }))
            {
                request.GenerateXML(writer);
            }
            int length = (int)xml.Length + 1;
            _pipe.Write(new[] { (byte)(length >> 24), (byte)(length >> 16), (byte)(length >> 8), (byte)length }, 0, 4);
            _pipe.Write(xml.GetBuffer(), 0, length - 1);
            _pipe.WriteByte(0);
            _pipe.Flush();

            byte[] header = ReadExactly(4);
            length = header[0] << 24 | header[1] << 16 | header[2] << 8 | header[3];
            byte[] body = ReadExactly(length);
            if (body[length - 1] != 0)
            {
                throw new InvalidDataException("Reply packet does not end with a zero byte.");
            }
            // The connector writes a UTF-8 byte order mark, which LoadXml does not take.
            return LanraviaReply.CreateLanraviaReplyFromXmlString(Encoding.UTF8.GetString(body, 0, length - 1).TrimStart('\uFEFF'));
        }

        /// <summary>
        /// Sends LANRAVIA_EXECUTE with a new data pipe as parameter 1 and reads that pipe while it
        /// waits for the reply: TABLES/COLUMNS come before the reply, SELECT rows after it. An
        /// error reply stops the wait; table is then null.
        /// </summary>
        public LanraviaReply Execute(string query, string[] more, out DecodedTable table)
        {
            string dataPipeName = "engine_data_" + Guid.NewGuid().ToString("N");
            using (var dataPipe = new NamedPipeServerStream(dataPipeName))
            {
                Task<DecodedTable> reading = Task.Run(() =>
                {
                    dataPipe.WaitForConnection();
                    return DecodedTable.Read(dataPipe);
                });
                LanraviaReply reply = Send(LanraviaCommand.LANRAVIA_EXECUTE, new[] { query, dataPipeName }.Concat(more).ToArray());
                table = reply.Result == LanraviaResult.LANRAVIA_OK && reading.Wait(WaitMilliseconds) ? reading.Result : null;
                return reply;
            }
        }

        /// <summary>
        /// Closes the command pipe (the engine's end of a session) and returns the connector's
        /// exit code.
        /// </summary>
        public int CloseAndWait()
        {
            _pipe.Dispose();
            if (!_process.WaitForExit(WaitMilliseconds))
            {
                _process.Kill();
                throw new TimeoutException("The connector did not exit.");
            }
            return _process.ExitCode;
        }

        public void Dispose()
        {
            _pipe.Dispose();
            if (!_process.HasExited)
            {
                _process.Kill();
            }
            _process.Dispose();
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = _pipe.Read(buffer, read, count - read)) == 0)
                {
                    throw new EndOfStreamException("The connector closed the command pipe.");
                }
            }
            return buffer;
        }
    }
}
