using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
namespace QueryRewriting
{
    internal sealed class ChunkedInputStream : System.IO.Stream
    {
        private int position; // Number of used bytes in "dataBuffer"
        private int available; // Number of valid bytes in "dataBuffer"
        private PacketChannel channel;
        private TextBuilder2 pending = new TextBuilder2();
        private byte[] dataBuffer = new byte[0x20000];
        internal ChunkedInputStream(PacketChannel source) : base()
        {
            position = 0;
            available = 0;
            channel = source;
        }
        /// <summary>
        /// Returns the next byte as 0..255, or -1 once the channel gives nothing more.
        /// </summary>
        public int ReadNextByte()
        {
            int result = -1;
            if (position >= available) // End of data in "dataBuffer"?
            {
                FillBuffer();
                if (available == 0) // Nothing more to read?
                {
                    return result;
                }
            }
            result = dataBuffer[position++] & 0xff;
            return result;
        }

        /// <summary>
        /// Reads at least one byte unless the data is exhausted, and returns 0 (not -1) at end of
        /// data. It keeps filling until count is met or the channel runs dry, so one call can span
        /// several buffer refills.
        /// </summary>
        public override System.Int32 Read(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
        {
            int total = ReadNextByte(); // Try to read 1 byte
            if (total == -1) // Nothing read?
            {
                return 0; // Warn caller
            }
            buffer[offset] = (byte)total;
            // From here, total is both the bytes returned so far and the write offset into the
            // caller's buffer after offset.
            total = 1; // We "Return" 1 from here, if nothing else is read
            count--;
            while (count > 0) // Must we read more bytes?
            {
                int chunk;
                if (position >= available) // End of data in "dataBuffer"?
                {
                    FillBuffer();
                    if (available == 0) // Nothing more to read?
                    {
                        break;
                    }
                }
                // Copy whichever is smaller, the bytes still wanted or the bytes left in
                // dataBuffer. For example, count 200000 with a full 131072-byte buffer copies
                // 131072 and then refills.
                chunk = (count < (available - position)) ? count : (available - position);
                PgpHelpers.CopyBytes(dataBuffer, position, buffer, (total + offset), chunk);
                count -= chunk;
                position += chunk;
                total += chunk;
            }
            return total;
        }

        /// <summary>
        /// Always 0, because the total length of a channel stream is not known ahead of time.
        /// </summary>
        public int GetTotalLength()
        {
            int length = 0;
            return length;
        }

        public override void Flush()
        {
            throw new PgpException(508, "" + "Not implemented");
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new PgpException(508, "" + "Not implemented");
        }

        public override void SetLength(long value)
        {
            throw new PgpException(508, "" + "Not implemented");
        }

        public override void Write(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
        {
            throw new PgpException(508, "" + "Not implemented");
        }

        public override bool CanRead
        {
            get
            {
                bool result = true;
                return result;
            }
        }

        public override bool CanSeek
        {
            get
            {
                bool result = false;
                return result;
            }
        }

        public override bool CanWrite
        {
            get
            {
                bool result = false;
                return result;
            }
        }

        public override long Length
        {
            get
            {
                long result = GetTotalLength();
                return result;
            }
        }

        /// <summary>
        /// Position always reads 0 and ignores writes, since this stream cannot seek.
        /// </summary>
        public override long Position
        {
            get
            {
                long result = 0;
                return result;
            }
            set
            {
                // Do nothing!
            }
        }

        /// <summary>
        /// Resets the buffer first, so when nothing arrives available stays 0 and readers see end
        /// of data. The channel is asked for more only once earlier data is used up. A batch larger
        /// than 128 KB is split: the rest stays in pending for the next fill.
        /// </summary>
        internal void FillBuffer()
        {
            position = 0; // Start of buffer
            available = 0; // Size of buffer
            if (pending.S() <= 0)
            {
                channel.dKQ(pending);
            }
            if (pending.S() > 0)
            {
                available = pending.S();
                if (available >= 0x20000)
                {
                    available = 0x20000;
                }
                PgpHelpers.CopyBytes(pending.Y(), 0, dataBuffer, 0, available);
                // Leftover bytes must stay in pending, or the next fill would ask the channel
                // again and data would be lost.
                pending.RL(available); // Remove what we copied to "dataBuffer"
            }
        }
    }
}
