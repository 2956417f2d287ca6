namespace ehp200V
{
    /// <summary>
    /// The implementation class for little endian formatting.
    /// </summary>
    internal sealed class LittleEndianConverter : ByteOrderConverter
    {
        /// <summary>
        /// Writes the low-order byte first, so it takes the lowest index in the range starting at
        /// offset.
        /// </summary>
        override public void WriteValue(long value, byte[] data, int offset, int length)
        {
            Srh.c(value, data, offset, length);
        }

        /// <summary>
        /// Reads a variable length integer from the specified bytes.
        /// </summary>
        /// <param name="data">
        /// The byte array containing the data.
        /// </param>
        /// <param name="offset">
        /// The starting index to read data from.
        /// </param>
        /// <param name="length">
        /// The length to read.
        /// </param>
        /// <returns>
        /// The value of the read data.
        /// </returns>
        override public long ReadValue(byte[] data, int offset, int length)
        {
            // Treats the first byte of the range as the least significant, the reverse of the big
            // endian converter.
            long result = Srh.eo(data, offset, length);
            return result;
        }
    }
}
