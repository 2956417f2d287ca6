/*
 * Serves bytes from a wrapped stream through an internal buffer and stops at each occurrence of a
 * boundary byte sequence, returning BoundaryEof instead of data there. FindBoundary scans from the
 * read position and sets boundaryIndex and refillIndex. ReadByte and Read compare the position
 * against those two indexes to decide whether to return data, report the boundary, or refill or
 * grow the buffer and retry. After the boundary is reported the position moves past it, so later
 * reads continue with the following bytes. Once the wrapped stream signals its end, boundary
 * checks stop and the remaining buffered bytes are returned directly.
 */
using System;
using System.IO;

namespace QueryRewriting
{
    // Reads bytes from a wrapped stream up to a boundary marker. Reaching the
    // boundary is reported by returning BoundaryEof.
    internal sealed class BoundaryStream : CipherStream
    {
        /// <summary>
        /// Initial buffer size and capacity; the drain helpers also use it as their scratch array
        /// size.
        /// </summary>
        private const int BufferSize = 20000;
        /// <summary>
        /// Kept apart from -1, which marks the end of the wrapped stream, so callers can tell a
        /// boundary from the end of input.
        /// </summary>
        private const int BoundaryEof = -2;

        // Wrapped stream providing the bytes.
        private CipherStream source;
        // Boundary bytes.
        private byte[] boundary;

        // True while the wrapped stream has more input.
        private bool moreInput = true;

        // Current buffer capacity.
        private int capacity = BufferSize;
        // Total bytes read from the wrapped stream.
        private int totalRead = 0;

        // Current read position in the buffer.
        private int position = 0;
        // Number of valid bytes in the buffer.
        private int length = 0;
        // Index of the start of the boundary, if found.
        private int boundaryIndex = BufferSize + 1;
        // Index past the last valid byte minus the boundary length + 1,
        // at which the buffer is refilled.
        private int refillIndex = 0;

        private byte[] buffer = new byte[BufferSize];

        // Any read exception during refilling the buffer is saved for the next read.
        internal System.IO.IOException ReadError = null;
        /// <summary>
        /// Set when a boundary is reported and cleared by SetBoundary.
        /// </summary>
        private bool boundaryReached = false;
        /// <summary>
        /// When enabled, FindBoundary accepts a match only if it is followed by a dash, space, tab
        /// or line-end byte, or if it ends at the end of the valid data.
        /// </summary>
        private bool checkLineEnd = false;

        /// <summary>
        /// The buffer stays empty until the first read: ReadByte refills because position 0 is not
        /// below refillIndex 0, while Read grows the buffer to count plus the boundary length.
        /// </summary>
        internal BoundaryStream(CipherStream inputStream, byte[] target)
        {
            source = inputStream;
            boundary = target;
        }

        private static bool isHtmlBoundaryChar(byte b)
        {
            return b == '-' || b == '\r' || b == '\n' || b == ' ' || b == '\t';
        }

        /// <summary>
        /// refillIndex is the first position from which a marker could run past the valid data, so
        /// reads that reach it need more input first; for example, length 100 with a 10-byte
        /// boundary gives 91.
        /// </summary>
        private void FindBoundary()
        {
            refillIndex = length - boundary.Length + 1;

            int index = this.position;
            while (true)
            {
                // A result of -1 is treated as no match.
                index = BufferUtils.v(this.buffer, boundary, index, length);
                // @spec http://www.w3.org/TR/2001/WD-html40-20010208/interact/forms.html#h-17.13.4.1
                bool found = !checkLineEnd || index == -1 || length <= index + boundary.Length || isHtmlBoundaryChar(buffer[index + boundary.Length]);
                // A match is kept if checking is off, if nothing was found, if no byte follows it
                // in the valid data, or if the following byte is accepted.
                if (found) { break; }
                // A rejected match is skipped entirely before searching again.
                index += boundary.Length;
            }

            // With no match, length + 1 lies beyond every valid position, so the reads never see
            // the position equal to it.
            boundaryIndex = index != -1 ? index : length + 1;
        }

        /// <summary>
        /// Affects only later scans; the current boundaryIndex stays until FindBoundary runs again.
        /// </summary>
        public void SetLineEndCheck(bool enabled)
        {
            checkLineEnd = enabled;
        }

        public void SetBoundary(byte[] newBoundary)
        {
            boundaryReached = false;
            boundary = newBoundary;
            // Refills first when fewer bytes than the new marker remain after the position, so the
            // scan can see a whole marker.
            if (position + newBoundary.Length > length)
            {
                Refill();
            }
            FindBoundary();
        }

        /// <exception cref="System.IO.IOException"/>
        private void Refill()
        {
            // Drop bytes prior to the read position.
            int i = length - position;
            // Moves the unread tail to the start of the buffer. For example, with length 100 and
            // position 70, 30 bytes are moved and up to capacity - 30 new bytes are read after
            // them. Callers run FindBoundary afterwards.
            ArrayCopier.u(buffer, position, buffer, 0, i);
            refillIndex -= position;
            position = 0;
            try
            {
                int cnt = source.Read(buffer, i, capacity - i);
                // A result of -1 from the wrapped stream ends boundary detection and leaves only
                // the buffered bytes to be read.
                moreInput = cnt != -1;
                if (!moreInput)
                {
                    cnt = 0;
                }
                length = i + cnt;
                totalRead += cnt;
            }
            catch (IOException e)
            {
                // The buffer keeps its shifted contents and the error is thrown by the next read.
                this.ReadError = e;
            }
        }

        /// <exception cref="System.IO.IOException"/>
        private void Grow(int newSize)
        {
            int i = length - position;
            byte[] j = buffer;
            // Capacity becomes newSize, and the unread bytes are copied to the front of the new
            // array.
            buffer = new byte[capacity = newSize];
            ArrayCopier.u(j, position, buffer, 0, i);
            position = 0;
            int cnt;
            try
            {
                cnt = source.Read(buffer, i, newSize - i);
                moreInput = cnt != -1;
                if (!moreInput)
                {
                    cnt = 0;
                }
                length = i + cnt;
                totalRead += cnt;
            }
            catch (IOException e)
            {
                this.ReadError = e;
                return;
            }
        }

        /// <exception cref="System.IO.IOException"/>
        public override int ReadByte()
        {
            // A stored refill error surfaces here instead of being thrown inside Refill or Grow.
            if (ReadError != null)
            {
                throw ReadError;
            }
            if (!moreInput)
            {
                // Masking with 0xff turns the signed byte into 0 to 255, so -1 keeps meaning the
                // end.
                return position < length ? (buffer[position++] & unchecked((int)(0xff))) : -1;
            }
            if (position == boundaryIndex)
            {
                // Skips the marker and scans for the next one before reporting it, so the
                // following read starts after the boundary.
                position += boundary.Length;
                FindBoundary();
                boundaryReached = true;
                return BoundaryEof;
            }
            // Near the end of the valid data, more input is fetched and the call is retried on the
            // refilled buffer.
            if (position >= refillIndex)
            {
                Refill();
                FindBoundary();
                return ReadByte();
            }
            return buffer[position++] & unchecked((int)(0xff));
        }

        public override int Read(byte[] dest, int offset, int count)
        {
            if (ReadError != null)
            {
                throw ReadError;
            }
            if (!moreInput)
            {
                // Without further input, Read returns only what is buffered and returns -1 once
                // nothing is left.
                int l = count < length - position ? count : length - position;
                if (l == 0)
                {
                    return -1;
                }
                ArrayCopier.u(buffer, position, dest, offset, l);
                position += l;
                return l;
            }
            if (position == boundaryIndex)
            {
                position += boundary.Length;
                FindBoundary();
                boundaryReached = true;
                return BoundaryEof;
            }
            // If the boundary falls inside the requested range, only the bytes before it are
            // returned. For example, position 10, boundaryIndex 40 and count 100 return 30 bytes,
            // and the next call returns BoundaryEof.
            if (position + count >= boundaryIndex && boundaryIndex < length)
            {
                int a1 = boundaryIndex - position;
                ArrayCopier.u(buffer, position, dest, offset, a1);
                position = boundaryIndex;
                return a1;
            }
            // The buffer grows to count plus the marker length, so a boundary that runs past the
            // end of the requested chunk is still found.
            if (position + count + boundary.Length > length)
            {
                Grow(count + boundary.Length);
                FindBoundary();
                return Read(dest, offset, count);
            }
            if (position + count > refillIndex)
            {
                Refill();
                FindBoundary();
                return Read(dest, offset, count);
            }
            ArrayCopier.u(buffer, position, dest, offset, count);
            position += count;
            return count;
        }

        /// <exception cref="As4Exception"/>
        public string ReadAllText(TextDecoder cs)
        {
            byte[] _temp = new byte[BufferSize];
            BufferUtils _baos = new BufferUtils();
            try
            {
                int cnt;
                // The loop stops at the first negative result, and the collected bytes are then
                // decoded by cs.
                for (; (cnt = VOR(_temp)) >= 0;)
                {
                    _baos.G(_temp, 0, cnt);
                }
                return cs.L(_baos.u());
            }
            catch (IOException e)
            {
                throw new As4Exception(e);
            }
        }

        /// <exception cref="As4Exception"/>
        public byte[] ReadAllBytes()
        {
            byte[] _temp = new byte[BufferSize];
            BufferUtils _baos = new BufferUtils();
            try
            {
                int cnt;
                // The same drain as ReadAllText, returning the raw bytes.
                for (; (cnt = VOR(_temp)) >= 0;)
                {
                    _baos.G(_temp, 0, cnt);
                }
                return _baos.u();
            }
            catch (IOException e)
            {
                throw new As4Exception(e);
            }
        }

        // Returns the number of bytes consumed by readers.
        internal long GetOffset()
        {
            // Subtracts the bytes still buffered but unread. For example, totalRead 1000, length
            // 300 and position 120 give 820.
            return totalRead - (length - position);
        }

        // Returns the number of bytes read from the wrapped stream.
        internal long GetTotalBytesRead()
        {
            return (totalRead);
        }

        // Reads to the end and reports whether it stopped at the boundary.
        internal bool ReachedBoundary()
        {
            byte[] _temp = new byte[BufferSize];
            int cnt;
            try
            {
                while ((cnt = VOR(_temp)) >= 0)
                {
                }
            }
            catch (IOException)
            {
                throw new As4Exception(305, "Could not read file.");
            }
            // True only if the final negative result was BoundaryEof rather than -1.
            return cnt == BoundaryEof;
        }

        /// <exception cref="IOException"/>
        public override void Close()
        {
            // Closes the wrapped stream together with this one.
            source.Close();
        }
    }
}
