/*
 * Reads a function call response: a one-byte object type, then a two-byte count, then that many
 * two-byte lengths.
 */
namespace fpp240k
{
    /// <summary>
    /// Function Call Response (B).
    /// </summary>
    internal sealed class HLr : HKy
    {
        private int objectType;
        private int[] actualLengths;
        private int objLength;

        public override MessageType Qj()
        {
            return BackendMessageType.O;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            int pos = 0;
            objectType = data[pos];
            ++pos;
            objLength = NAD.C(data, pos);
            actualLengths = new int[objLength];

            for (int i = 0; i < objLength; ++i)
            {
                // The offset moves before each read, so the first length comes from offset 3. With
                // a count of 2, the lengths are read at offsets 3 and 5.
                pos = pos + 2;
                actualLengths[i] = NAD.C(data, pos);
            }
            return data;
        }
    }
}
