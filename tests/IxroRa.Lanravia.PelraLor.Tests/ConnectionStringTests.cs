/*
 * Checks that ParseConnectionString splits on ';', skips empty parts, trims keys and values,
 * splits each part at its first '=', looks keys up regardless of case, and throws on a part
 * without '=' or on a repeated key.
 */
using System;
using Xunit;

namespace IxroRa.Lanravia.PelraLor.Tests
{
    public class ConnectionStringTests
    {
        public ConnectionStringTests()
        {
            TestLog.Ensure();
        }

        [Fact]
        public void SplitsAtTheFirstEqualsAndIgnoresKeyCase()
        {
            // The empty part between ";;" is skipped and the spaces are trimmed. The url keeps its
            // second '=' because only the first one splits a part.
            var parameters = LanraviaConnection.ParseConnectionString(" Url = http://h/?a=b ;;USERID=u");

            Assert.Equal(2, parameters.Count);
            Assert.Equal("http://h/?a=b", parameters["url"]);
            Assert.Equal("u", parameters["UserId"]);
        }

        [Theory]
        [InlineData("url=x;userid")]        // a part without '='
        [InlineData("url=x;URL=y")]         // a name given twice
        public void BadConnectionStringsThrow(string connectionString)
        {
            // Assert.Throws<Exception> passes only on that exact type, so a derived exception from
            // the parser would fail here.
            Assert.Throws<Exception>(() => LanraviaConnection.ParseConnectionString(connectionString));
        }
    }
}
