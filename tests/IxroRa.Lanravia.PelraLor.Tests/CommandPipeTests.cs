/*
 * Tests LanraviaCommandPipe's packet framing and the XML parsing of requests and replies. The
 * tests build each packet by hand: a 4-byte big-endian length that counts the body plus the
 * terminator, then the body, then the terminator byte. A client task writes this into a real named
 * pipe, and the pipe under test reads it. The cases are a request that survives the round trip,
 * broken framing or XML, requests with no usable command, a reply sent between two pipe ends, and
 * how a reply's result is checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

namespace IxroRa.Lanravia.PelraLor.Tests
{
    public class CommandPipeTests
    {
        private static readonly EngineCallContext Ctx = EngineCallContext.UnavailableEngineCallContext;

        public CommandPipeTests()
        {
            // xUnit builds a new instance of the class for each test, so this runs before every
            // test.
            TestLog.Ensure();
        }

        /// <summary>
        /// Only framing and parsing are tested, so both factory methods of the server the pipe
        /// needs return null.
        /// </summary>
        private sealed class TestServer : LanraviaServer
        {
            public override string CreateConnectionString() => null;
            public override LanraviaConnection CreateConnection() => null;
        }

        /// <summary>
        /// Sends the header, body and terminator (none when negative) from a client, then closes it.
        /// </summary>
        private static XmlDocument ReadPacket(int length, byte[] body, int terminator)
        {
            // The header is written from the length argument and not from body.Length, so a test
            // can claim more or fewer bytes than it sends. For example, length 5 gives the header
            // 00 00 00 05.
            var bytes = new List<byte> { (byte)(length >> 24), (byte)(length >> 16), (byte)(length >> 8), (byte)length };
            bytes.AddRange(body);
            if (terminator >= 0)
            {
                bytes.Add((byte)terminator);
            }
            // A new GUID in each pipe name keeps tests from colliding with one another's pipes.
            string name = "t" + Guid.NewGuid().ToString("N");
            using (var pipe = new LanraviaCommandPipe(new TestServer(), new NamedPipeServerStream(name)))
            {
                // The client writes on another task because ReadPacket blocks until data arrives.
                // Disposing the client closes its end, which is how the truncated cases reach end
                // of stream.
                Task writer = Task.Run(() =>
                {
                    using (var client = new NamedPipeClientStream(".", name))
                    {
                        client.Connect(10000);
                        client.Write(bytes.ToArray(), 0, bytes.Count);
                    }
                });
                try
                {
                    return pipe.ReadPacket(Ctx);
                }
                finally
                {
                    // Waiting here, even when ReadPacket throws, keeps the writer task from
                    // outliving the server pipe that is disposed next.
                    writer.Wait();
                }
            }
        }

        [Fact]
        public void WellFormedPacketReadsToTheRequest()
        {
            // The null parameter is there to check how it reads back after the round trip.
            var sent = new LanraviaRequest { Command = LanraviaCommand.LANRAVIA_EXECUTE, Parameters = new[] { "SELECT a FROM t", null }, Options = new LanraviaConnectOptions { AllowPrompt = true } };
            var xml = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                sent.GenerateXML(writer);
            }

            // The length is the XML bytes plus one for the zero terminator. For example, 120 bytes
            // of XML give 121.
            var read = new LanraviaRequest(ReadPacket((int)xml.Length + 1, xml.ToArray(), 0));

            Assert.Equal(LanraviaCommand.LANRAVIA_EXECUTE, read.Command);
            Assert.Equal(new[] { "SELECT a FROM t", "" }, read.Parameters);
            Assert.True(read.Options.AllowPrompt);
        }

        [Theory]
        [InlineData(0, "", 0)]          // length below 1
        [InlineData(5, "<a/>", 1)]      // wrong terminator
        [InlineData(4, "<a>", 0)]       // bad XML
        [InlineData(50, "<a/>", -1)]    // peer closed mid-packet
        [InlineData(5, "<a/>", -1)]     // peer closed before the terminator
        public void MalformedPacketsAreRejected(int length, string body, int terminator)
        {
            // The read runs on a task with a 10-second wait, so a reader that hangs fails the test
            // instead of blocking the run. Its exception comes back wrapped in the task's
            // AggregateException.
            Task<XmlDocument> read = Task.Run(() => ReadPacket(length, Encoding.UTF8.GetBytes(body), terminator));
            Assert.True(((IAsyncResult)read).AsyncWaitHandle.WaitOne(10000), "ReadPacket did not return.");
            // If ReadPacket returned normally, Exception is null and the ?. passes null on, so
            // IsType fails instead of throwing a NullReferenceException.
            Assert.IsType<LanraviaMalformedPacketException>(read.Exception?.InnerException);
        }

        [Theory]
        [InlineData("<LanraviaRequest/>")]
        [InlineData("<LanraviaRequest><Command>LANRAVIA_NONE</Command></LanraviaRequest>")]
        public void RequestWithoutAKnownCommandIsMalformed(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            Assert.Throws<LanraviaMalformedPacketException>(() => new LanraviaRequest(document));
        }

        [Fact]
        public async Task ReplySentOverThePipeReadsBack()
        {
            string name = "t" + Guid.NewGuid().ToString("N");
            var server = new TestServer();
            // One end is a server stream, and the other connects to it by its full pipe path, so
            // the bytes SendReply frames are read back by ReadPacket.
            using (var reader = new LanraviaCommandPipe(server, new NamedPipeServerStream(name)))
            using (var sender = LanraviaCommandPipe.Connect(server, @"\\.\pipe\" + name))
            {
                // SendReply runs on its own task so that its write cannot stall the test before
                // ReadPacket starts draining the pipe.
                Task send = Task.Run(() => sender.SendReply(LanraviaResult.LANRAVIA_TABLE_NOT_FOUND, "out", "no table", Ctx));
                XmlDocument document = reader.ReadPacket(Ctx);
                await send;

                LanraviaReply reply = LanraviaReply.CreateLanraviaReplyFromXmlString(document.OuterXml);
                Assert.Equal(LanraviaResult.LANRAVIA_TABLE_NOT_FOUND, reply.Result);
                Assert.Equal(new[] { "out" }, reply.OutputValues);
                Assert.Equal("no table", reply.ErrorMessage);
            }
        }

        [Fact]
        public void ReplyResultIsCheckedWhenRead()
        {
            Assert.Equal(LanraviaResult.LANRAVIA_SYNTAX_ERROR, LanraviaReply.CreateLanraviaReplyFromXmlString("<LanraviaReply/>").Result);
            // Assert.Throws<Exception> passes only for exactly System.Exception, not for a type
            // derived from it.
            Assert.Throws<Exception>(() => LanraviaReply.CreateLanraviaReplyFromXmlString("<LanraviaReply><Result>LANRAVIA_NONE</Result></LanraviaReply>"));
        }
    }
}
