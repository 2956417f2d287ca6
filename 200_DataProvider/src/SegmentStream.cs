/*
 * Read-only window over an ArchiveSource covering length bytes from the absolute offset start.
 * Position2 is the absolute cursor, while Position, Length and Seek results are relative to
 * StartPosition. The constructor calls source.p(start). Each Read calls source.p(Position2) again
 * before Source.U, unless SetNoReposition(true) turned that call off. Close does nothing to the
 * source.
 */
using System;
using System.IO;

namespace DataProvider
{
    internal sealed class SegmentStream : Stream, Coder
    {
        internal ArchiveSource Source;
        /// <summary>
        /// Absolute cursor in the source, not relative to the segment.
        /// </summary>
        internal long Position2;
        internal long EndPosition;
        internal long StartPosition;
        internal bool IsNoRepositionEnabled = false;
        public SegmentStream(ArchiveSource source, long start, long length) {
            Source = source;
            StartPosition = start;
            Position2 = start;
            // Exclusive absolute end; a length of 0 makes every Read return 0.
            EndPosition = start + length;
            IsNoRepositionEnabled = false;
            try {
                source.p(Position2);
            } catch (IOException innerException) {
                // IOException from the initial source.p call surfaces as ArchiveException, so
                // constructing a segment can throw.
                throw new ArchiveException(innerException);
            }
        }
        public void SetNoReposition(bool enabled) {
            IsNoRepositionEnabled = enabled;
        }
        public override int Read(byte[] buffer, int offset, int count) {
            // Clamps the request to the bytes left in the segment. At the end of the segment this
            // returns 0 for end of stream.
            if (count > EndPosition - Position2) {
                // With StartPosition 100, length 50, Position2 140 and count 20, count becomes 10.
                // When Position2 equals EndPosition, count becomes 0 and the early return applies.
                count = (int)(EndPosition - Position2);
                if (count == 0) {
                    return 0;
                }
            }
            try {
                if (!IsNoRepositionEnabled) {
                    Source.p(Position2);
                }
                // The value from Source.U is both returned and used to advance, and a non-positive
                // value leaves Position2 unchanged.
                int num = Source.U(buffer, offset, count);
                if (num > 0) {
                    // Advances by the number of bytes actually returned.
                    Position2 += num;
                }
                return num;
            } catch (IOException innerException) {
                throw new ArchiveException(innerException);
            }
        }
        public long GetRelativePosition() {
            long num = Position2 - StartPosition;
            return num;
        }
        public override void Close() {
        }
        public long GetSegmentLength() {
            long num = EndPosition - StartPosition;
            return num;
        }
        public StreamWrapper AsCprHandle() {
            StreamWrapper handle = (StreamWrapper)(Stream)this;
            return handle;
        }
        public override bool CanRead {
            get {
                return true;
            }
        }
        public override bool CanSeek {
            get {
                return true;
            }
        }
        public override bool CanWrite {
            get {
                return false;
            }
        }
        public override void Flush() {
        }
        public override long Length {
            get {
                long num = EndPosition - StartPosition;
                return num;
            }
        }
        /// <summary>
        /// Get and set work relative to StartPosition, like Length. So Position equals Length at
        /// the end of the segment.
        /// </summary>
        public override long Position {
            get {
                long position = Position2 - StartPosition;
                return position;
            }
            set {
                // No range check, so the cursor can be set outside the segment.
                Position2 = StartPosition + value;
            }
        }
        public override long Seek(long offset, SeekOrigin origin) {
            switch (origin) {
                case SeekOrigin.Begin:
                    Position2 = StartPosition + offset;
                    break;
                case SeekOrigin.Current:
                    Position2 = Position2 + offset;
                    break;
                case SeekOrigin.End:
                    // SeekOrigin.End is relative to the absolute EndPosition. Begin takes offset
                    // as one relative to StartPosition, and no bounds check applies.
                    Position2 = EndPosition + offset;
                    break;
            }
            long position = Position2 - StartPosition;
            return position;
        }
        public override void SetLength(long value) {
            throw new NotSupportedException("no need to implement");
        }
        public override void Write(byte[] buffer, int offset, int count) {
            throw new NotSupportedException("no need to implement");
        }
    }
}
