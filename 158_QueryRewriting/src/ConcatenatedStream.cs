/*
 * Presents an array of streams as one read-only stream, read in array order, with currentIndex
 * marking the stream now being read. Read keeps pulling from the current stream until the request
 * is filled, moving on whenever a stream returns 0. Length and Position are computed by adding up
 * the parts.
 */
using System;
using System.IO;
using System.Data.Common;

namespace QueryRewriting {
    internal class ConcatenatedStream : ReadOnlyStream {
        private readonly Stream[] streams;
        /// <summary>
        /// Index of the stream being read. It reaches streams.Length once every stream has returned
        /// 0, and from then on Read returns 0.
        /// </summary>
        private int currentIndex;

        public override int Read(byte[] buffer, int offset, int length) {
            if (buffer == null)
                throw new NullReferenceException();
            if (offset < 0 || length < 0 || length > buffer.Length - offset)
                throw new Exception();
            if (length == 0)
                return 0;
            int start = offset;
            // This loop does not stop at a short read; it returns fewer than length bytes only
            // when every stream is used up. Example: with streams of 3 and 5 bytes and a request
            // for 6, the first stream gives 3, then returns 0 and the index moves on, and the
            // second gives 3.
            while (currentIndex < streams.Length && length > 0) {
                if (streams[currentIndex] == null)
                    throw new InvalidOperationException("Encountered invalid stream!");
                int read = streams[currentIndex].Read(buffer, offset, length);
                if (read == 0) {
                    currentIndex++;    // step 1 stream ahead after we run out of data in current stream
                    continue;
                }
                offset += read;
                length -= read;
            }
            // When nothing at all was read this returns 0.
            return (offset - start);
        }

        public override long Length {
            get {
                long length = 0;
                // Every part's Length is read, so each stream must support it; Stream.Length
                // throws NotSupportedException on streams that cannot seek.
                for (int i = 0; i < streams.Length; i++) {
                    length += streams[i].Length;
                }
                return length;
            }
        }

        public override long Position {
            get {
                long position = 0;
                // Streams before currentIndex must have been read to their end, and one whose
                // Position is still below its Length throws. Example: with lengths 10 and 5 and
                // the second stream at position 2, the result is 12.
                for (int i = 0; i < currentIndex; i++) {
                    long v = streams[i].Length;
                    if (v > streams[i].Position)
                        throw new InvalidOperationException("A stream was left in an invalid state.");
                    position += v;
                }
                if (currentIndex < streams.Length)
                    position += streams[currentIndex].Position;
                return position;
            }
        }
    }
}
