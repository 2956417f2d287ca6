using System;

namespace fpp240k
{


    /// <summary>
    /// This class represents a columns data from a DataReader. Each packet holds one row.
    /// DataRowPacket (B).
    /// </summary>
    internal sealed class HLD : HKy
    {

        private long[] lengths;

        public override MessageType Qj()
        {
            return BackendMessageType.m;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            /// Row values. Specifies the number of column values
            /// that follow (possibly zero). Next, the following
            /// pair of fields appear for each column value.

            int pos = 0; // referenced in base class

            // Layout: a two-byte column count, then for each column a four-byte length followed by
            // that many value bytes; only the lengths are read here.
            int numCols = NAD.C(data, pos);
            lengths = new long[numCols];
            pos = pos + 2;

            for (int i = 0; i < numCols; i++)
            {
                // A length of -1 marks a null column.
                long size = NAD.T(data, pos);
                lengths[i] = size;        // Index started from 0
                pos = pos + 4;
                if (size > 0)
                {
                    pos = pos + (int)size;
                }
            }

            return data;
        }

        public long[] p()
        {
            return lengths;
        }

        public override string ToString()
        {
            return base.ToString() + " (Count = " + lengths.Length + ")";
        }
    }
}
