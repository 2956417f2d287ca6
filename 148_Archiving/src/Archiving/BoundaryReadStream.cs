/*
 * Splits a NativeStream's bytes into sections separated by a delimiter: ReadByte and Read hand out
 * bytes up to each delimiter, return -2 once for the delimiter itself (skipping its bytes), and
 * return -1 once the source is spent and the buffer is drained. Bytes are held in a buffer that
 * Refill compacts and tops up and Grow replaces with a new size. After every such change, and
 * after each delimiter, FindBoundary recomputes boundaryIndex and refillLimit, which the read
 * methods compare position against. IOExceptions from the source are stored and rethrown by the
 * next read.
 */
using System.IO;
namespace Archiving
{
    sealed class BoundaryReadStream : NativeStream
    {
        NativeStream source;
        private byte[] delimiter;
        private bool hasMoreInput = true;
        private int bufferCapacity = 20000;
        private int totalRead = 0;
        private int position = 0;
        /// <summary>
        /// Starts past the buffer so no position can match before FindBoundary has run.
        /// </summary>
        private int boundaryIndex = 20001;
        /// <summary>
        /// First position at which a delimiter could reach past bufferEnd, so reads stop here and
        /// refill first.
        /// </summary>
        private int refillLimit = 0;
        private int bufferEnd = 0;
        byte[] buffer = new byte[20000];
        internal IOException readError = null;
        bool boundaryReached = false;
        bool checkBoundarySuffix = false;
        internal BoundaryReadStream(NativeStream source, byte[] delimiter)
        {
            this.source = source;
            this.delimiter = delimiter;
        }
        void FindBoundary()
        {
            // With bufferEnd 100 and a 10-byte delimiter this is 91; from 91 on, a match could be
            // cut off at the buffer end.
            this.refillLimit = bufferEnd - this.delimiter.Length + 1;
            int index = this.position;
            while (true)
            {
                index = ArrayComparer.U(buffer, this.delimiter, index, bufferEnd);
                // When the suffix check is on, a match followed by any byte other than the five
                // listed values is skipped and the search resumes after it; a match whose next
                // byte is not yet buffered is accepted.
                if (checkBoundarySuffix && index != -1 && bufferEnd > index + this.delimiter.Length)
                {
                    byte next = buffer[index + this.delimiter.Length];
                    if (next != 45 && next != 13 && next != 10 && next != 32 && next != 9)
                    {
                        index += this.delimiter.Length;
                        continue;
                    }
                }
                break;
            }
            // No match gives bufferEnd + 1, a position the read methods can never reach inside the
            // buffer.
            boundaryIndex = index != -1 ? index : bufferEnd + 1;
        }
        public void SetBoundaryCheck(bool enabled) { checkBoundarySuffix = enabled; }
        public void SetDelimiter(byte[] newDelimiter)
        {
            this.boundaryReached = false;
            this.delimiter = newDelimiter;

            // Makes sure at least a whole delimiter's worth of bytes is buffered before the search
            // runs.
            if (this.position + newDelimiter.Length > bufferEnd)
                Refill();

            FindBoundary();
        }
        void Refill()
        {
            int remaining = bufferEnd - this.position;
            // Moves the unread bytes to the front so the read can fill the rest of the buffer.
            Tab.H(buffer, this.position, buffer, 0, remaining);
            this.refillLimit -= this.position;
            this.position = 0;
            try
            {
                int count = source.Read(buffer, remaining, bufferCapacity - remaining);
                // A count of -1 marks the end of the source; from then on reads only drain the
                // buffer and no longer look for delimiters.
                hasMoreInput = !(count == -1);
                if (!hasMoreInput) count = 0;
                bufferEnd = remaining + count;
                totalRead += count;
            }
            catch (IOException ex)
            {
                // Stored rather than thrown so the next ReadByte or Read reports it.
                this.readError = ex;
            }
        }
        void Grow(int size)
        {
            int remaining = bufferEnd - this.position;
            byte[] oldBuffer = buffer;
            // The buffer takes exactly the requested size, and bufferCapacity follows so later
            // refills use it.
            buffer = new byte[bufferCapacity = size];
            Tab.H(oldBuffer, this.position, buffer, 0, remaining);
            this.position = 0;
            int count;
            try
            {
                count = source.Read(buffer, remaining, size - remaining);
                hasMoreInput = !(count == -1);
                if (!hasMoreInput) count = 0;
                bufferEnd = remaining + count;
                totalRead += count;
            }
            catch (IOException ex)
            {
                this.readError = ex;
            }
        }
        public override int ReadByte()
        {
            int result;
            if (this.readError != null)
                throw this.readError;

            if (!hasMoreInput)
                result = this.position < bufferEnd ? buffer[this.position++] : -1;
            else if (this.position == boundaryIndex)
            {
                // Skips the delimiter's bytes and searches for the next one before reporting the
                // boundary.
                this.position += this.delimiter.Length;
                FindBoundary();
                this.boundaryReached = true;
                result = -2;
            }
            else if (this.position >= this.refillLimit)
            {
                Refill();
                FindBoundary();
                // Retries once the buffer has been refilled and the boundary recalculated.
                result = ReadByte();
            }
            else
                result = buffer[this.position++];
            return result;
        }
        public override int Read(byte[] destination, int offset, int count)
        {
            int result;

            if (this.readError != null)
                throw this.readError;

            if (!hasMoreInput)
            {
                // Copies at most what is left in the buffer; an empty buffer gives -1.
                result = count < bufferEnd - this.position ? count : bufferEnd - this.position;
                if (result == 0)
                    result = -1;
                else
                {
                    Tab.H(buffer, this.position, destination, offset, result);
                    this.position += result;
                }
            }
            else if (this.position == boundaryIndex)
            {
                this.position += this.delimiter.Length;
                FindBoundary();
                this.boundaryReached = true;
                result = -2;
            }
            else if (this.position + count >= boundaryIndex && boundaryIndex < bufferEnd)
            {
                // With position 10, boundaryIndex 30 and count 50 this copies 20 bytes and stops
                // on the delimiter, so the next call returns -2.
                int available = boundaryIndex - this.position;
                Tab.H(buffer, this.position, destination, offset, available);
                this.position = boundaryIndex;
                result = available;
            }
            else if (this.position + count + this.delimiter.Length > bufferEnd)
            {
                // The request plus a trailing delimiter doesn't fit in what is buffered, so the
                // buffer is replaced with one of that size before retrying.
                Grow(count + this.delimiter.Length);
                FindBoundary();
                result = Read(destination, offset, count);
            }
            else if (this.position + count > this.refillLimit)
            {
                Refill();
                FindBoundary();
                result = Read(destination, offset, count);
            }
            else
            {
                Tab.H(buffer, this.position, destination, offset, count);
                this.position += count;
                result = count;
            }
            return result;
        }

        public string ReadAllText(ITextDecoder decoder)
        {
            byte[] chunk = new byte[20000];
            ByteBuffer2 collected = new ByteBuffer2();
            int count;
            try
            {
                // Collects bytes until dgC gives a negative result, then decodes them all at once.
                while ((count = dgC(chunk)) >= 0)
                    collected.s(chunk, 0, count);
                return decoder.dCN(collected.V());
            }
            catch (IOException ex)
            {
                throw new EdiException(ex);
            }
        }
        public byte[] ReadAllBytes()
        {
            byte[] chunk = new byte[20000];
            ByteBuffer2 collected = new ByteBuffer2();
            int count;
            try
            {
                while ((count = dgC(chunk)) >= 0)
                    collected.s(chunk, 0, count);
                return collected.V();
            }
            catch (IOException ex)
            {
                throw new EdiException(ex);
            }
        }
        internal long GetPosition()
        {
            // Bytes taken from the source minus those still unread: with 50000 read, bufferEnd
            // 20000 and position 5000 this is 35000.
            long result = totalRead - (bufferEnd - this.position);
            return result;
        }
        internal long GetBytesRead()
        {
            long result = totalRead;
            return result;
        }
        internal bool ReadToBoundary()
        {
            byte[] chunk = new byte[20000];
            int count;
            try
            {
                // Discards everything up to the first negative result from dgC.
                while ((count = dgC(chunk)) >= 0)
                    ;
            }
            catch (IOException)
            {
                throw new EdiException(305, "Could not read file.");
            }
            // True only when the loop stopped on -2 rather than -1.
            return count == -2;
        }
        public override void Close()
        {
            source.Close();
        }
    }
}
