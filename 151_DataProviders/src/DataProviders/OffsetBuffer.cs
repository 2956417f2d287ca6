/*
 * Reads one entry of the batch's slot-6 vector, whose two values are returned as an offset and a
 * length. RecordBatchBuilder creates one of these per array, stepping through the vector at stride
 * BufferSize().
 */
namespace DataProviders
{
    /// <summary>
    /// VectorBuffer represents a arrow data buffer.
    /// </summary>
    internal class OffsetBuffer : BufferSlice
    {
        public OffsetBuffer(int a, byte[] b, int c) : base(a, b, c)
        {
        }

        /// <summary>
        /// get offset
        /// </summary>
        /// <returns></returns>
        public long GetOffset()
        {
            long a;
            // Version 1 reads the two values at 0 and 4 within an 8-byte entry. Other versions
            // read them at 0 and 8 within a 16-byte entry, which matches BufferSize.
            bool b = this.version != 1;
            if (!b)
            {
                a = LittleEndianReader.T(this.buffer, this.tableOffset);
            }
            else
            {
                a = LittleEndianReader.D(this.buffer, this.tableOffset);
            }
            return a;
        }

        /// <summary>
        /// get length
        /// </summary>
        /// <returns></returns>
        public long GetLength()
        {
            long a;
            bool b = this.version != 1;
            if (!b)
            {
                a = LittleEndianReader.T(this.buffer, this.tableOffset + 4);
            }
            else
            {
                a = LittleEndianReader.D(this.buffer, this.tableOffset + 8);
            }
            return a;
        }
    }
}
