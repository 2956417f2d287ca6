/*
 * Limits reads from a NativeStream to a span that starts at a given offset and has a given length,
 * where a length of -1 means no limit. Seek failures in the constructor are stored and thrown on
 * the first read.
 */
using System.IO;
namespace Archiving
{
    sealed class RangeStream : NativeStream
    {
        NativeStream source;
        long remaining;
        IOException openError = null;
        private bool closeSource = true;
        internal RangeStream(NativeStream source, long offset, long length, bool closeSource)
        {
            this.source = source;
            try
            {
                // A seek that lands anywhere but offset counts as a failure.
                if (source.dgu(offset) != offset)
                    openError = new IOException();
            }
            catch (IOException ex)
            {
                openError = ex;
            }
            remaining = length;
            this.closeSource = closeSource;
        }
        public override int Read(byte[] destination, int offset, int count)
        {
            // Caps count at the room left in destination after offset.
            if (offset + count > destination.Length)
                count = destination.Length - offset;
            int read;
            for (read = 0; read < count; read++)
            {
                int value = ReadByte();
                if (value == -1)
                    break;
                else
                    destination[offset++] = (byte)value;
            }
            // Gives the number of bytes copied, so the end of the span yields 0, not -1.
            int result = read;
            return result;
        }
        public override int ReadByte()
        {
            int result;
            if (openError != null)
                throw openError;
            if (remaining == -1)
                result = this.source.ReadByte();
            else if (remaining > 0)
            {
                // Counts down the span; at 0 every later read returns -1 without touching the
                // source.
                remaining--;
                result = this.source.ReadByte();
            }
            else result = -1;
            return result;
        }
        public override void Close()
        {
            // Leaves the source open when the caller keeps ownership of it.
            if (closeSource)
                this.source.Close();
        }
    }
}
