/*
 * Buffers reads from a wrapped stream in 4096-byte blocks and, when normalization is turned on in
 * the constructor, rewrites each lone LF byte into CR LF as blocks are filled. All read methods
 * drain the same buffer between position and available, and they refill it through FillBuffer once
 * it is used up. Unread puts bytes back in front of whatever is still unread, and closing goes
 * straight to the wrapped stream.
 */
using DataProvider;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider
{
    internal sealed class BufferedLineStream: StreamWrapper
    {
        /// <summary>
        /// Holds the bytes not yet handed out, between position and available; normalization or
        /// Unread can replace it with a larger array.
        /// </summary>
        private byte[] buffer = new byte[4096];
        private int position = 0;
        private int available = 0;
        private StreamWrapper source = null;
        private bool normalizeLineEndings = false;

        public BufferedLineStream(StreamWrapper source)
        {
            this.source = source;
        }

        public BufferedLineStream(StreamWrapper source, bool normalizeLineEndings) : this(source)
        {
            this.normalizeLineEndings = normalizeLineEndings;
        }

        public override int RemainingLength()
        {
            // Counts the buffered unread bytes plus whatever the wrapped stream reports, clamped
            // at zero.
            int remaining = available - position + source.RemainingLength();
            int result = remaining > 0 ? remaining : 0;
            return result;
        }

        public override int ReadInto(byte[] target, int offset, int count)
        {
            int read = 0;
            while (read < count)
            {
                if (position >= available)
                {
                    FillBuffer();
                    if (available == 0)
                    {
                        // End of data gives -1 only when nothing was copied in this call; a
                        // partial read returns its count, e.g. asking for 100 bytes with 40 left
                        // yields 40, and the next call yields -1.
                        return read == 0 ? (-1) : read;
                    }
                }
                int chunk = count - read;
                if (available - position < chunk)
                {
                    chunk = available - position;
                }
                IoUtil.CopyRange(buffer, position, target, offset, chunk);
                position += chunk;
                offset += chunk;
                read += chunk;
            }
            return read;
        }

        public override int ReadBuffer(byte[] target)
        {
            int read = ReadInto(target, 0, target.Length);
            return read;
        }

        public override int ReadNextByte()
        {
            int result;
            if (position >= available)
            {
                FillBuffer();
                if (available == 0)
                {
                    // Unlike ReadInto, running out of data here throws instead of returning -1.
                    throw new System.IO.IOException("No more data.");
                }
            }
            byte[] data = buffer;
            int current;
            position = (current = position) + 1;
            // The mask keeps the result in 0..255.
            result = data[current] & 255;
            return result;
        }

        public override void CloseStream()
        {
            source.CloseStream();
        }

        public void Unread(byte[] data)
        {
            // Example: pushing back 10 bytes while 5 are unread gives a total of 15, stored at the
            // front of a fresh 4096-byte array with the old unread bytes after them.
            int total = data.Length + available - position;
            byte[] combined = new byte[total > 4096 ? total : 4096];
            IoUtil.CopyRange(data, 0, combined, 0, data.Length);
            IoUtil.CopyRange(buffer, position, combined, data.Length, available - position);
            buffer = combined;
            position = 0;
            available = total;
        }

        private void FillBuffer()
        {
            if (normalizeLineEndings)
            {
                position = available = 0;
                // One of the 4096 bytes is left free so that a trailing CR can be joined by the
                // byte that follows it.
                available = source.ReadInto(buffer, position, 4095);
                if (available < 0)
                {
                    available = 0;
                }
                if (available > 0)
                {
                    if (buffer[available - 1] == 13)
                    {
                        // Reading the byte after a trailing CR keeps a CR LF pair inside one
                        // block, so its LF does not land at index 0 of the next block and turn
                        // into CR CR LF.
                        if (source.ReadInto(buffer, available, 1) == 1)
                        {
                            available++;
                        }
                    }
                    ByteBuffer normalized = new ByteBuffer(available);
                    int start = 0;
                    for (int i = 0; i < available; i++)
                    {
                        // Only an LF not preceded by CR is expanded; an LF at index 0 can always
                        // be expanded, because a CR ending the previous block would have pulled
                        // its LF into that block.
                        if (buffer[i] == 10 && (i == 0 || (i > 0 && buffer[i - 1] != 13)))
                        {
                            normalized.AppendRange(buffer, start, i);
                            normalized.AppendText("\r\n");
                            start = i + 1;
                        }
                    }
                    if (start < available)
                    {
                        normalized.AppendRange(buffer, start, available);
                    }
                    if (normalized.Length() <= 4096)
                    {
                        IoUtil.CopyRange(normalized.ToArray(), 0, buffer, 0, normalized.Length());
                    }
                    else
                    {
                        // Expansion can grow a block past 4096 bytes, e.g. 4095 lone LFs become
                        // 8190 bytes, so the buffer is swapped for the larger array.
                        buffer = normalized.ToArray();
                    }
                    available = normalized.Length();
                }
            }
            else
            {
                position = available = 0;
                // Without normalization, a negative count from the source is treated as an empty
                // block.
                available = source.ReadInto(buffer, position, 4096);
                if (available < 0)
                {
                    available = 0;
                }
            }
        }
    }
}
