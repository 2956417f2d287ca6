/*
 * Write-only adapter over an underlying Stream. The capability queries report only writing as
 * supported, both read methods return -1 without touching the stream, and the position query
 * returns -1. WriteAll and WriteRange pass bytes on to the stream and Close closes it. The size,
 * capacity, limit, mode and flush calls are accepted but do nothing.
 */
namespace DataProvider
{
    using System.Data.Common;
    using System.IO;

    internal class BlobStreamWriter : IStreamWriter
    {
        private Stream stream;
        public bool SupportsSeek()
        {
            return false;
        }

        public bool SupportsRead()
        {
            return false;
        }

        public bool SupportsWrite()
        {
            return true;
        }

        public bool SupportsLength()
        {
            return false;
        }

        public bool SupportsPosition()
        {
            return false;
        }

        public void SetSizeHint(long b, VE d)
        {
        }

        public int ReadAll(byte[] b)
        {
            return -1;
        }

        public int ReadChunk(byte[] b, int d, int e)
        {
            return -1;
        }

        public void WriteAll(byte[] b)
        {
            // Writes the whole array by delegating to WriteRange with offset 0 and the full
            // length.
            this.WriteRange(b, 0, b.Length);
        }

        public void WriteRange(byte[] b, int d, int e)
        {
            stream.Write(b, d, e);
        }

        public void SetCapacity(long b)
        {
        }

        public void SetLimit(long b)
        {
        }

        public void SetMode(int b)
        {
        }

        public void Flush()
        {
        }

        public void Close()
        {
            stream.Close();
        }

        public long GetPosition()
        {
            return -1;
        }
    }
}
