/*
 * Checks that generated messages print as JSON-like text. Only set fields appear, under camelCase
 * names, with repeated fields as arrays and nested messages as objects.
 */
using Garvovex.Proto;
using Xunit;

namespace IxroRa.Lanravia.PelraLor.Tests
{
    public class GeneratedMessageTests
    {
        [Fact]
        public void MessagesPrintThroughTheirDescriptors()
        {
            Assert.Equal("{ \"data\": \"x\" }", new GenericCommandResponse { Data = "x" }.ToString());
            Assert.Equal("{ \"stringCodes\": [ 1, -1 ] }", new DataChunk { StringCodes = { 1, -1 } }.ToString());
            // The nested File type lives under DownloadRequest.Types and prints as an object under
            // the field name "file".
            Assert.Equal("{ \"file\": { \"name\": \"a.txt\" } }", new DownloadRequest { File = new DownloadRequest.Types.File { Name = "a.txt" } }.ToString());
        }
    }
}
