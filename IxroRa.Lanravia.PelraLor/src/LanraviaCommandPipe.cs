/*
 * Carries XML messages over a named pipe, framed as a 4-byte big-endian length, the UTF-8 XML body
 * and a zero terminator byte, where the length counts the body plus the terminator. Connect builds
 * an unconnected client-side pipe, and the constructors build server-side ones. ReadPacket and
 * SendPacket call ConnectPipe on first use, then move one packet each. SendReply turns results
 * into a LanraviaReply, and SendPacket serializes any payload through its GenerateXML.
 * LanraviaMessage helpers read values under the root of a received document. Server is static, so
 * each constructor overwrites the one value shared by all instances.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Pipes;
using System.Xml;
using System;
using IxroRa.Lanravia.PelraLor.Logging;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Specialized implementation of LanraviaPipe that serves as a transport for LanraviaRequest (server getter methods) 
    /// and LanraviaReply (server sender methods) messages. The different types of message work as payloads which are 
    /// attached to the abstract packet class. These packets are then written to the pipe stream of the base class. 
    /// </summary>
    internal sealed class LanraviaCommandPipe : LanraviaPipe
    {
        /// <summary>
        /// Static, so constructing a second pipe replaces the server seen by every existing
        /// instance.
        /// </summary>
        private static LanraviaServer Server { get; set; }

        /// <summary>
        /// Used only by the client-side Connect, whose object initializer then sets isServer,
        /// pipeStream and isConnected.
        /// </summary>
        private LanraviaCommandPipe(LanraviaServer server)
        {
            LanraviaCommandPipe.Server = server;
        }

        /// <summary>
        /// isConnected starts false, so the first ReadPacket or SendPacket calls ConnectPipe before
        /// any data moves.
        /// </summary>
        internal LanraviaCommandPipe(LanraviaServer server, string pipeName)
            : this(server, new NamedPipeServerStream(pipeName))
        {
        }

        /// <summary>
        /// Any PipeStream is accepted and treated as the server end, not yet connected.
        /// </summary>
        internal LanraviaCommandPipe(LanraviaServer server, PipeStream stream)
        {
            LanraviaCommandPipe.Server = server;
            isServer = true;
            isConnected = false;
            pipeStream = stream;
        }

        internal PipeStream Stream
        {
            get
            {
                return pipeStream;
            }
        }

        /// <exception cref="ArgumentNullException">
        /// 	<para><paramref name="server"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// 	<para><paramref name="pipeName"/> is <see langword="null"/>.</para>
        /// 	<para>-or-</para>
        /// 	<para><paramref name="pipeName"/> is a zero-length string, that is, "".</para>
        /// </exception>
        /// <remarks>
        /// The name will be split up according to the standard naming convention for named pipes:
        /// \\.\pipe\pipename OR
        /// \\ComputerName\pipe\PipeName
        /// </remarks>
        internal static LanraviaCommandPipe Connect(LanraviaServer server, string pipeName)
        {
            string serverName;
            if (server == null)
            {
                LanraviaLogger.Error("Connect() - ArgumentNullException(\"server\")");
                throw new ArgumentNullException("server");
            }
            if (string.IsNullOrEmpty(pipeName))
            {
                string msg = "Pipe name was empty.";
                LanraviaLogger.Error(string.Format("Connect() - ArgumentException(\"{0}\", \"pipeName\")", msg));
                throw new ArgumentException(msg, "pipeName");
            }

            // Example: "\\srv\pipe\cmd" splits into "", "", "srv", "pipe", "cmd", giving server
            // "srv" and pipe "cmd". Any other shape, such as a plain "cmd" or a six-part path, is
            // used whole as the pipe name on the local machine ".".
            const char slash = '\\';
            string[] nameParts = pipeName.Split(slash);

            // The "pipe" match is case-sensitive, so "\\srv\PIPE\cmd" falls through and the whole
            // string becomes the pipe name.
            if ((nameParts.Length == 5) &&
                (string.IsNullOrEmpty(nameParts[0]) &&
                (string.IsNullOrEmpty(nameParts[1]) &&
                (nameParts[3] == "pipe"))))
            {
                serverName = nameParts[2];
                pipeName = nameParts[4];
            }
            else
            {
                serverName = ".";
            }
            return Connect(server, pipeName, serverName);
        }

        internal static LanraviaCommandPipe Connect(LanraviaServer server, string pipeName, string serverName)
        {
            // Null or empty means the local machine.
            if (string.IsNullOrEmpty(serverName))
            {
                serverName = ".";
            }
            // The client stream is created unconnected; connecting happens on the first read or
            // write.
            LanraviaCommandPipe commandPipe = new LanraviaCommandPipe(server) { isServer = false, pipeStream = new NamedPipeClientStream(serverName, pipeName), isConnected = false };
            return commandPipe;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Disposed checked via Check Dispose call.")]
        internal static void Read(System.IO.Stream stream, byte[] buffer, int count)
        {
            int readCount = 0;
            // Stream.Read may return fewer bytes than asked, so this keeps reading until count
            // bytes are in. A zero return means the stream ended early and throws
            // EndOfStreamException. A count of 0 returns at once.
            while (readCount < count)
            {
                int read = stream.Read(buffer, readCount, count - readCount);
                if (read == 0)
                {
                    throw new EndOfStreamException();
                }
                readCount += read;
            }
        }

        internal XmlDocument ReadPacket(EngineCallContext engineCallContext)
        {
            if (Disposed)
            {
                const string msg = "ReadPacket() - tried to read from a disposed LanraviaCommandPipe.";
                LanraviaLogger.Error(msg, engineCallContext);
                throw new ObjectDisposedException("LanraviaCommandPipe", msg);
            }

            if (!isConnected)
            {
                ConnectPipe();
            }

            // Message format is
            // Length[4] + Message + Terminator
            // where Length = length(Message) + 1.

            byte[] buffer = new byte[4];

            try
            {
                Read(pipeStream, buffer /*length*/, 4);

                // Big-endian decode: bytes 00 00 00 2A give 42, meaning 41 body bytes plus the
                // terminator. A set high bit gives a negative value, which is rejected with zero
                // below.
                int length = buffer[0] << 24 | buffer[1] << 16 | buffer[2] << 8 | buffer[3];
                if (length < 1)
                {
                    const string msg = "Pipe did not contain a well-formed packet.";
                    LanraviaLogger.Error(string.Format("ReadPacket() - {0}", msg));
                    throw new LanraviaMalformedPacketException(msg);
                }
                // A length of 1 leaves 0 body bytes, so the chunk is empty, the loop is skipped,
                // and the empty body later fails to load as XML.
                length -= 1; // We shouldn't read the terminator.

                // The message is collected as it arrives, so memory grows only with the data actually received.
                using (MemoryStream message = new MemoryStream())
                {
                    // The chunk is capped at 4096 bytes, so a large declared length does not
                    // allocate its full size before the data arrives.
                    byte[] chunk = new byte[Math.Min(length, 4096)];
                    int remaining = length;
                    while (remaining > 0)
                    {
                        int read = pipeStream.Read(chunk, 0, Math.Min(chunk.Length, remaining));
                        if (read == 0)
                        {
                            throw new EndOfStreamException();
                        }
                        message.Write(chunk, 0, read);
                        remaining -= read;
                    }
                    buffer = message.ToArray();
                }
            }
            catch (EndOfStreamException)
            {
                const string msg = "The connection was closed while the packet was being received.";
                LanraviaLogger.Error(string.Format("ReadPacket() - {0}", msg));
                throw new LanraviaMalformedPacketException(msg);
            }

            // ReadByte returns -1 at end of stream, which also fails the zero check.
            int terminator = pipeStream.ReadByte();
            // Any byte other than the zero terminator, or the end of the stream (-1), rejects the
            // packet.
            if (terminator != 0)
            {
                const string msg = "Pipe did not contain a well-formed packet.";
                LanraviaLogger.Error(string.Format("ReadPacket() - {0}", msg));
                throw new LanraviaMalformedPacketException(msg);
            }

            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external entities and DTD references in the packet are not
            // fetched.
            xmlDocument.XmlResolver = null;
            try
            {
                xmlDocument.Load(new MemoryStream(buffer, writable: false));
            }
            catch (XmlException ex)
            {
                const string msg = "Packet did not contain well-formed XML.";
                LanraviaLogger.Error(string.Format("ReadPacket() - {0}", msg));
                throw new LanraviaMalformedPacketException(msg, ex);
            }

            return xmlDocument;
        }

        internal void SendReply(LanraviaReply reply, EngineCallContext engineCallContext)
        {
            // A null reply sends nothing. Run passes null to skip the send after GetRequest has
            // already replied.
            if (reply != null)
            {
                LanraviaLogger.Debug(string.Format("SendReply(reply:{0})", reply.Result), engineCallContext);
                this.SendPacket(reply, engineCallContext);
            }
        }

        internal void SendReply(LanraviaResult result, string outputString, String errorMessage, EngineCallContext engineCallContext)
        {
            // The output string is kept out of the log; only the result and error message are
            // written.
            LanraviaLogger.Debug(string.Format("SendReply(result:{0}, outputString:<undisclosed>, errorMessage: {1})", result, errorMessage), engineCallContext);
            string[] outputValues;
            // A null output becomes an empty array, so the reply's OutputValues element is written
            // with no String children.
            if (outputString == null)
            {
                outputValues = new string[] { };
            }
            else
            {
                outputValues = new string[] { outputString };
            }
            LanraviaReply reply = new LanraviaReply { Result = result, OutputValues = outputValues, ErrorMessage = errorMessage };
            this.SendReply(reply, engineCallContext);
        }

        #region Private methods
        /// <exception cref="ObjectDisposedException">
        /// 	<para>The current instance has been disposed.</para>
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// 	<para>
        /// 		<paramref name="payload"/> is <see langword="null"/>.
        /// </para>
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA162:ValidateArgumentsOfPublicMethods", MessageId = "2", Justification = "Checked via check Dispose call")]
        private void SendPacket(LanraviaMessage payload, EngineCallContext engineCallContext)
        {
            LanraviaLogger.Debug("SendPacket()", engineCallContext);

            if (Disposed)
            {
                const string msg = "SendPacket() - tried to write to a disposed LanraviaCommandPipe.";
                LanraviaLogger.Error(msg, engineCallContext);
                throw new ObjectDisposedException("LanraviaCommandPipe", msg);
            }
            if (payload == null)
            {
                const string msg = "SendPacket() - payload is null.";
                LanraviaLogger.Error(msg, engineCallContext);
                throw new ArgumentNullException(msg);
            }
            if (!isConnected)
            {
                ConnectPipe();
            }

            // The MemoryStream grows past 1024 bytes if a message needs more.
            using (MemoryStream stream = new MemoryStream(1024)) // 1 kb should be more than enough for any of our messages
            {
                // CloseOutput is false so that disposing the XmlWriter flushes it without closing
                // the memory stream, whose length and buffer are read afterwards.
                XmlWriterSettings settings = new XmlWriterSettings { Encoding = System.Text.Encoding.UTF8 }; settings.CloseOutput = false;
                using (XmlWriter xml = XmlWriter.Create(stream, settings))
                {
                    payload.GenerateXML(xml);
                }

                // checked raises OverflowException instead of wrapping when the body plus
                // terminator exceeds int.MaxValue. Example: a 41-byte body gives 42, sent as 00 00
                // 00 2A.
                int length = checked((int)stream.Length + 1); // Stream Length + Terminator
                byte[] buffer = new byte[4];
                buffer[0] = (byte)(length >> 24);
                buffer[1] = (byte)(length >> 16);
                buffer[2] = (byte)(length >> 8);
                buffer[3] = (byte)length;
                pipeStream.Write(buffer, 0, 4);

                // GetBuffer returns the underlying array, which may be longer than the data, so
                // only length - 1 bytes are written from it.
                buffer = stream.GetBuffer();
                pipeStream.Write(buffer, 0, length - 1);
                // The zero terminator that ReadPacket expects after the body.
                pipeStream.WriteByte(0);
            }
        }
        #endregion
    }

    /// <summary>
    /// Defines the base for the message types LanraviaReply and LanraviaRequest. These two classes
    /// work as payloads for the packet which is to be sent over the CommandPipe.
    /// </summary>
    public abstract class LanraviaMessage
    {
        /// <summary>
        /// Writes the whole message as XML. SendPacket calls it inside a writer over the packet
        /// buffer, and the writer is flushed when it is disposed.
        /// </summary>
        public abstract void GenerateXML(XmlWriter target);

        /// <summary>
        /// A missing element and text that does not parse both throw LanraviaMalformedPacketException.
        /// </summary>
        public static T ReadEnum<T>(XmlDocument document, string name) where T : struct
        {
            // The name is an XPath evaluated relative to the root element, not the document.
            XmlElement node = document.DocumentElement.SelectSingleNode(name) as XmlElement;
            if (node == null)
            {
                LanraviaLogger.Error(string.Format("ReadEnum() - {0} expected", name));
                throw new LanraviaMalformedPacketException(name + " expected");
            }
            // Enum.TryParse is case-sensitive here. Numeric text such as "7" also parses, even
            // when no member has that value.
            if (!Enum.TryParse(node.InnerText, out T result)) 
            {
                throw new LanraviaMalformedPacketException(name + " expected");
            }
            return result;       
        }

        /// <summary>
        /// Collects the text of each String child under name, in document order. A missing element
        /// gives an empty array, not null.
        /// </summary>
        public string[] ReadStringArray(XmlDocument document, string name)
        {
            var text = new System.Collections.Generic.List<string>();
            foreach (XmlElement node in document.DocumentElement.SelectNodes(name + "/String"))
            {
                text.Add(node.InnerText);
            }
            return text.ToArray();
        }

        /// <summary>
        /// A missing element and an empty one both give "", so callers cannot tell them apart.
        /// </summary>
        public string ReadString(XmlDocument document, string name)
        {
            var node = document.DocumentElement.SelectSingleNode(name);
            return node == null ? "" : node.InnerText;
        }
    }
}
