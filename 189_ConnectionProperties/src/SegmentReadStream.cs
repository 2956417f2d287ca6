/*
 * Reads a fixed byte range of an ArchiveStream and converts between offsets relative to the range
 * and absolute offsets in the source. The constructor, and every Read unless SetNeedsSeek(true)
 * was called, passes the absolute position to the source's D before Read calls its o. Position,
 * Length and Seek all work relative to start.
 */
using System;

namespace ConnectionProperties
{
    /// <summary>
    /// Read-only view of the range [start, end) of an ArchiveStream; position holds an absolute
    /// archive offset, not one relative to start.
    /// </summary>
    internal sealed class SegmentReadStream : System.IO.Stream, CoderInfo
    {
        internal ArchiveStream source;
        internal long position;
        internal long end;
        internal long start;
        /// <summary>
        /// When false, each Read first passes the current position to source.D; when true, that
        /// call is skipped.
        /// </summary>
        internal bool needsSeek = false;


        public SegmentReadStream(ArchiveStream raf_, long offset_, long length_)
        {
            this.source = raf_;
            this.start = offset_;
            this.position = offset_;
            this.end = offset_ + length_;
            this.needsSeek = false;
            try
            {
                raf_.D(this.position);
            }
            catch (System.IO.IOException e)
            {
                throw new EdiException(e);
            }
        }
        public void SetNeedsSeek(bool a)
        {
            this.needsSeek = a;
        }


        public override int Read(byte[] buf, int ofs, int len)
        {
            // Caps a read at the bytes left in the range; once the range is used up, Read returns
            // 0 for end of stream.
            if (len > (this.end - this.position))
            {
                // E.g. start 100, end 150, position 140 and len 20 shrink len to 10; at position
                // 150 len becomes 0 and Read returns 0.
                len = (int)(this.end - this.position);
                if (len == 0)
                {
                    return 0;
                }
            }

            try
            {
                if (!this.needsSeek)
                {
                    this.source.D(position);
                }
                int n = source.o(buf, ofs, len);
                // A zero or negative result leaves position unchanged.
                if (n > 0)
                {
                    // Advances by the n bytes actually returned.
                    this.position = position + n;
                }
                return n;
            }
            catch (System.IO.IOException e)
            {
                throw new EdiException(e);
            }
        }

        public long GetRelativePosition()
        {
            long seek_pos = this.position - this.start;
            return seek_pos;
        }


        /// <summary>
        /// Does nothing, so the source stays open.
        /// </summary>
        public override void Close()
        {
        }
        public long GetRelativeLength()
        {
            long size = this.end - this.start;
            return size;
        }
        public ByteStream AsByteStream()
        {
            ByteStream me = this;
            return me;
        }
        public override bool CanRead
        {
            get
            {
                bool b = true;
                return b;
            }
        }
        public override bool CanSeek
        {
            get
            {
                bool b = true;
                return b;
            }
        }
        public override bool CanWrite
        {
            get
            {
                bool b = false;
                return b;
            }
        }
        public override void Flush()
        {
        }
        public override long Length
        {
            get
            {
                long size = this.end - this.start;
                return size;
            }
        }
        public override long Position
        {
            get
            {
                // Relative value: the absolute position minus start.
                return this.position - this.start;
            }
            set
            {
                this.position = this.start + value;
            }
        }
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            // No clamping takes place: a result outside 0 to Length is stored as it is, and an
            // origin outside the three cases leaves position unchanged. E.g. End with offset -10
            // sets position to end - 10 and returns Length - 10.
            switch (origin)
            {
                case System.IO.SeekOrigin.Begin:
                    {
                        this.position = this.start + offset;
                        break;
                    }
                case System.IO.SeekOrigin.Current:
                    {
                        this.position = this.position + offset;
                        break;
                    }
                case System.IO.SeekOrigin.End:
                    {
                        this.position = this.end + offset;
                        break;
                    }
            }
            long s = this.position - this.start;
            return s;
        }

        public override void SetLength(long length)
        {
            throw new System.NotSupportedException("no need to implement");
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException("no need to implement");
        }
    }
}
