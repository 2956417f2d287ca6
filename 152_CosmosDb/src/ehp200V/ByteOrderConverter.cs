namespace ehp200V
{
    /// <summary>
    /// Writes and reads variable length integers in a byte array.
    /// </summary>
    internal abstract class ByteOrderConverter
    {
        /// <summary>
        /// Writes a variable length integer, based on the length of the value.
        /// </summary>
        /// <param name="value">
        /// The value to write.
        /// </param>
        /// <param name="data">
        /// The destination byte array for the written data.
        /// </param>
        /// <param name="offset">
        /// The starting offset in the array to write the data.
        /// </param>
        /// <param name="length">
        /// The length of the data to write.
        /// </param>
        public abstract void WriteValue(long value, byte[] data, int offset, int length);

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
        public abstract long ReadValue(byte[] data, int offset, int length);
    }
}
