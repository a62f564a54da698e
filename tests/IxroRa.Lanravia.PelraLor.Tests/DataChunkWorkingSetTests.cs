/*
 * Follows a DataChunkWorkingSet through adds, Trim, Reset and more adds. Each cell puts one string
 * code in StringCodes. A code-index cell puts its number in NumberCodes, while an int cell puts
 * the -2 marker and then its value there.
 */
using Xunit;

namespace IxroRa.Lanravia.PelraLor.Tests
{
    public class DataChunkWorkingSetTests
    {
        [Fact]
        public void IntValuesShiftTheNumberCodesThroughTrimAndReset()
        {
            var set = new DataChunkWorkingSet();
            set.Init(4);
            set.AddCodeIndex(1, 10);
            set.AddIntValue(99);
            set.AddCodeIndex(2, 20);

            // The int cell is -1/-2 and its value takes the next number slot, so 20 lands after it.
            Assert.Equal(new[] { 1, -1, 2, -1 }, set.StringCodes);
            Assert.Equal(new long[] { 10, -2, 99, 20 }, set.NumberCodes);

            // Only three cells were written, so after Trim StringCodes has three entries.
            // NumberCodes keeps four, because the int cell used two number slots.
            set.Trim();
            Assert.Equal(new[] { 1, -1, 2 }, set.StringCodes);
            Assert.Equal(new long[] { 10, -2, 99, 20 }, set.NumberCodes);

            // Reset(2) leaves two entries in each list, but the next writes start again from the
            // front. The three new cells give three string codes and four number codes, and none
            // of the earlier values remain.
            set.Reset(2);
            Assert.Equal(2, set.StringCodes.Count);
            Assert.Equal(2, set.NumberCodes.Count);

            set.AddIntValue(7);
            set.AddCodeIndex(3, 30);
            set.AddCodeIndex(4, 40);
            Assert.Equal(new[] { -1, 3, 4 }, set.StringCodes);
            Assert.Equal(new long[] { -2, 7, 30, 40 }, set.NumberCodes);
        }
    }
}
