/*
 * Binary writer that collects everything in an in-memory MemoryBuffer and then exposes its length
 * and contents. Data arrives through the Write methods inherited from BinaryWriterBase, all of
 * which end in WriteRaw.
 */
namespace QueryEngine
{
    /// <summary>
    /// Write to ByteArray.
    /// </summary>
    internal class StreamBinaryWriter : BinaryWriterBase
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every write lands in the same
        /// buffer.
        /// </summary>
        private MemoryBuffer output;
        public StreamBinaryWriter()
        {
            output = new MemoryBuffer();
        }


        /// <param name="bytes">The byte array to write</param>
        /// <param name="offset">The start offset of hte byte array to write</param>
        /// <param name="count">The number of bytes to write</param>
        public override void WriteRaw(byte[] bytes, int offset, int count)
        {
            try
            {
                output.Write(bytes, offset, count);
            }
            catch (System.Exception e)
            {
                // Any exception from the buffer is rethrown as IOException by ThrowWriteError,
                // which keeps only the message.
                ThrowWriteError(e);
            }
        }

        /// <returns>The number of bytes written so far.</returns>
        public override int GetLength()
        {
            // The length reported by MemoryBuffer is narrowed to int.
            int toReturn = (int) ((int) output.GetLength());
            return toReturn;
        }

        /// <returns>The byte array backing this stream.</returns>
        public override byte[] ToArray()
        {
            // Returns whatever MemoryBuffer.ToArray gives for the bytes written so far.
            byte[] toReturn = output.ToArray();
            return toReturn;
        }

        /// <summary>Close this stream.</summary>
        public override void Flush()
        {
            // Delegates to MemoryBuffer.Flush.
            output.Flush();
        }
    }
}
