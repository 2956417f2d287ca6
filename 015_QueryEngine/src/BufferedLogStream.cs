/*
 * Collects written bytes in an in-memory LogBuffer and returns the gathered text from ToString. It
 * accepts writes only, and its read, seek and position members return fixed values or do nothing.
 * Reset empties the buffer, while Close and Flush leave it untouched, so the text is still
 * available after closing.
 */
namespace QueryEngine
{
    using System.Security;
    internal class BufferedLogStream : IDataStream, ICloseable
    {

        private LogBuffer buffer = new LogBuffer();

        public bool CanSeek()
        {
            bool result = false;
            return result;
        }

        public bool CanRead()
        {
            bool result = false;
            return result;
        }

        public bool CanWrite()
        {
            bool result = true;
            return result;
        }

        public bool IsOpen()
        {
            bool result = false;
            return result;
        }

        public bool SupportsPosition()
        {
            bool result = false;
            return result;
        }

        public void Seek(long offset, SeekPosition origin)
        {

        }

        public int ReadBuffer(byte[] data)
        {
            int result = -1;
            return result;
        }

        public int ReadBlock(byte[] data, int offset, int count)
        {
            int result = -1;
            return result;
        }

        public void WriteAll(byte[] data)
        {
            // A ConnectionException raised by the buffer is caught and dropped here, so the caller
            // sees no exception for this write; WriteBlock handles it the same way.
            try
            {
                buffer.Write(data);
            }
            catch (ConnectionException)
            {

            }
        }

        public void WriteBlock(byte[] data, int offset, int count)
        {
            try
            {
                buffer.Write(data, offset, count);
            }
            catch (ConnectionException)
            {

            }
        }

        public void Advance(long count)
        {

        }

        public void Rewind(long count)
        {

        }

        public void SeekTo(int target)
        {

        }

        public void Reset()
        {
            buffer.Clear();
        }

        public void Close()
        {

        }

        public void Flush()
        {

        }

        public long Remaining()
        {
            long result = -1L;
            return result;
        }

        public override string ToString()
        {
            // The text covers the writes made since construction or since the last Reset.
            string result = buffer.GetText();
            return result;
        }
    }
}
