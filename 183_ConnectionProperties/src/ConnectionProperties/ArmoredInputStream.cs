/*
 * Decodes a chunked body read from another BodyStream: each chunk is a size line ended by CR and
 * one more byte, then that many data bytes, then two trailing bytes that are skipped. ReadByte
 * drives a two-state machine. State 0 reads the size line and prefetches up to 4096 bytes of the
 * chunk. State 1 hands out bytes until the chunk size is reached, and ReadNext serves them from
 * the prefetched array first and from the source afterwards. A size of zero or the end of the
 * source marks the stream finished, after which ReadByte returns -1.
 */
using System.Net.Sockets;

namespace ConnectionProperties
{
    internal sealed class ArmoredInputStream : BodyStream
    {
        /// <summary>
        /// 0 means the next bytes are a size line; 1 means bytes of the current chunk are being
        /// returned.
        /// </summary>
        private int state = 0;
        private BodyStream source = null;
        private long chunkSize = 0L;
        /// <summary>
        /// Count of data bytes already returned from the current chunk; it also indexes the
        /// prefetched array, so bytes beyond that array come straight from the source.
        /// </summary>
        private long chunkPos = 0L;
        private bool finished = false;
        private byte[] chunk = null;
        
        public ArmoredInputStream(BodyStream source)
        {
            this.source = source;
        }
        
        /// <summary>
        /// Example: a chunk size of 10000 prefetches 4096 bytes; positions 0 to 4095 come from the
        /// array, and at position 4096 the array is dropped and the remaining 5904 bytes are read
        /// from the source one at a time.
        /// </summary>
        private int ReadNext()
        {
            int result;
            if (this.chunk != null && this.chunkPos < (long)this.chunk.Length)
            {
                result = this.chunk[(int)this.chunkPos] & 255;
            }
            else
            {
                this.chunk = null;
                result = this.source.ReadByte();
            }
            return result;
        }
        
        public override int ReadByte()
        {
            if (this.finished)
            {
                return -1;
            }
            while (true)
            {
                switch (this.state)
                {
                    case 0:
                        string text = "";
                        while (true)
                        {
                            int ch = this.ReadNext();
                            if (ch == -1)
                            {
                                this.finished = true;
                                return -1;
                            }
                            // The byte after a CR is consumed without being checked, and LF bytes
                            // before the CR are dropped rather than added to the size text.
                            if (ch == 13)
                            {
                                this.ReadNext();
                                break;
                            }
                            if (ch != 10)
                            {
                                text += (char)ch;
                            }
                        }
                        // A zero size is the terminating chunk, and a negative result from
                        // StringUtil.nL is rejected with an IOException.
                        this.chunkSize = StringUtil.nL(text);
                        if (this.chunkSize == 0L)
                        {
                            this.finished = true;
                            this.chunk = null;
                            return -1;
                        }
                        if (this.chunkSize < 0L)
                        {
                            this.finished = true;
                            this.chunk = null;
                            throw new System.IO.IOException("Invalid chunk size.");
                        }
                        this.chunkPos = 0L;
                        this.chunk = new byte[(int)System.Math.Min(this.chunkSize, 4096L)];
                        // A read that returns nothing leaves no prefetched array, so ReadNext
                        // falls through to the source; a short read is cut down to the bytes
                        // actually received.
                        int read = this.source.Read(this.chunk);
                        if (read <= 0)
                        {
                            this.chunk = null;
                        }
                        else if (read != this.chunk.Length)
                        {
                            this.chunk = StringUtil.w(this.chunk, 0, read);
                        }
                        this.state = 1;
                        break;
                    case 1:
                        // The chunk is complete, so the two bytes that follow its data are skipped
                        // and the loop goes back to read the next size line.
                        if (this.chunkPos >= this.chunkSize)
                        {
                            this.chunk = null;
                            this.ReadNext();
                            this.ReadNext();
                            this.state = 0;
                            break;
                        }
                        int next = this.ReadNext();
                        if (next < 0)
                        {
                            this.finished = true;
                            return next;
                        }
                        this.chunkPos += 1L;
                        return next;
                    default:
                        return -1;
                }
            }
        }
        
        public override void Close()
        {
            this.chunk = null;
            this.source.Close();
        }
        
        public override int Available()
        {
            int result;
            if (this.finished)
            {
                result = 0;
            }
            else
            {
                result = this.source.Available();
            }
            return result;
        }
        
        /// <summary>
        /// Fills the buffer through ReadByte, stopping early at end of stream and returning how
        /// many bytes were stored; an empty buffer returns 0.
        /// </summary>
        public override int Read(byte[] buffer)
        {
            int count = 0;
            while (count < buffer.Length)
            {
                int value = this.ReadByte();
                if (value < 0)
                {
                    return count;
                }
                buffer[count] = (byte)(255 & value);
                count++;
            }
            return buffer.Length;
        }
    }
}
