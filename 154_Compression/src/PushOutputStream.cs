/*
 * A write-only Stream that collects written bytes in a TextBuffer and hands that buffer to the
 * IPgpEvents channel through qCU. The hand-off happens once pending.a() reaches 131072 or more, on
 * Flush, and on Close. After each hand-off pending.D is called. Reading and seeking throw, and
 * Length and Position report 0.
 */
using System.IO;

namespace Compression
{
    internal sealed class PushOutputStream : Stream
    {
        private IPgpEvents channel;

        private TextBuffer pending;

        internal PushOutputStream(IPgpEvents target)
        {
            pending = new TextBuffer();
            channel = target;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            pending.e(ArrayUtilities.Q(buffer, offset, count), count);
            // A single large write can push the buffer past 131072 before the flush, so one
            // hand-off may be larger than that.
            if (pending.a() >= 131072)
            {
                Flush();
            }
        }

        public override void Flush()
        {
            // Flush makes no call to the channel when pending.a() is 0.
            if (pending.a() > 0)
            {
                channel.qCU(pending);
                pending.D();
            }
        }

        public override void Close()
        {
            // Close flushes and calls D, then always calls qCU once more, even when nothing was
            // ever written.
            Flush();
            pending.D();
            channel.qCU(pending);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new PgpException(508, "Not implemented");
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new PgpException(508, "Not implemented");
        }

        public override void SetLength(long value)
        {
            throw new PgpException(508, "Not implemented");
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
                long result = (long)0;
                return result;
            }
        }

        public override long Position
        {
            get
            {
                long result = (long)0;
                return result;
            }
            set
            {
            }
        }
    }
}
