/*
 * Holds a list of row arrays whose capacity is preset to the given batch size.
 */
using System.Collections.Generic;

namespace IxroRa.Lanravia.PelraLor
{

    public class RowBatch
    {
        public RowBatch(int batchSize)
        {
            Rows = new List<object[]>(batchSize);
        }

        public List<object[]> Rows { get; private set; }
    }
}
