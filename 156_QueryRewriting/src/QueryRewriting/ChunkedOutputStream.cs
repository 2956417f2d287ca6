/*
 * A write-only stream that collects written bytes in a TextBuilder2 and passes that buffer to a
 * PacketChannel through dKr. Write appends each block and calls Flush once pending.S() reaches
 * 0x20000, so data reaches the channel in batches rather than on every call. Close flushes, then
 * calls c on the buffer and hands it to the channel once more. Reading, seeking and setting the
 * length throw PgpException 508, while Length and Position always report 0.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
namespace QueryRewriting
{
    internal sealed class ChunkedOutputStream : System.IO.Stream
    {
        private PacketChannel channel;
        private TextBuilder2 pending = new TextBuilder2();
        internal ChunkedOutputStream(PacketChannel target) : base()
        {
            channel = target;
        }

        public override void Write(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
        {
            pending.R(StringHelper2.W(buffer, offset, count), count);
            // 0x20000 is 131072; a single large Write can push S() well past it, and Flush then
            // runs once for the whole accumulation rather than splitting it.
            if (pending.S() >= 0x20000)
            {
                Flush();
            }
        }

        public override void Flush()
        {
            if (pending.S() > 0)
            {
                channel.dKr(pending);
                pending.c();
            }
        }

        public override void Close()
        {
            // Flush calls dKr only when S() is positive, but the dKr below runs regardless, after
            // c, so the channel gets one more call even when nothing was written.
            Flush();
            pending.c();
            channel.dKr(pending);
        }

        public override int Read(byte[] buffer, int offset, int count)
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

        public override bool CanRead
        {
            get
            {
                bool result = false;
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
                bool result = true;
                return result;
            }
        }

        public override long Length
        {
            get
            {
                long result = 0;
                return result;
            }
        }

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
    }
}
