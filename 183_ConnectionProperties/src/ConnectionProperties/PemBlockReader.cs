/*
 * Strips a -----BEGIN CMS----- / -----END CMS----- wrapper from data that arrives in blocks. Feed
 * first compares the opening bytes with the begin marker, buffering across calls when a block is
 * too short. Once the marker matches, Feed passes body bytes through and holds back the tail of
 * each block, starting at the first hyphen near its end, as the possible end marker, allowing only
 * whitespace after it. When Feed returns true, GetData, GetOffset and GetLength describe the bytes
 * the caller should use; when it returns false, the caller's own block stands.
 */
using System;
using System.Security.Cryptography;

namespace ConnectionProperties
{
    /// <summary>
    /// PEMReader
    /// </summary>
    internal sealed class PemBlockReader
    {
        /// <summary>
        /// True until the begin marker has either matched in full or failed to match.
        /// </summary>
        private bool scanningHeader = true;
        /// <summary>
        /// Set once the full begin marker has been seen; IsComplete returns this flag.
        /// </summary>
        private bool inBody = false;
        private byte[] data = null;
        private int offset = 0;
        private int length = 0;
        /// <summary>
        /// Holds partial begin-marker bytes while the header is scanned, and in the body holds the
        /// candidate end marker plus anything after it.
        /// </summary>
        private ByteBuffer buffer = new ByteBuffer();
        
        public static byte[] BeginMarker = StringUtil.nF("-----BEGIN CMS-----");
        public static byte[] EndMarker = StringUtil.nF("-----END CMS-----");

        public byte[] GetData()
        {
            return data;
        }
        
        public int GetOffset()
        {
            return offset;
        }
        
        public int GetLength()
        {
            return length;
        }
        
        public bool IsComplete()
        {
            return inBody;
        }
        
        /// <summary>
        /// Once in the body, throws unless exactly the end marker was buffered. If a begin-marker
        /// prefix was still pending, those bytes are returned so the caller can use them as data;
        /// otherwise returns null.
        /// </summary>
        public byte[] TakeBlock()
        {
            byte[] result;
            if (inBody && !ByteBuffer.ContentEquals(this.buffer.ToArray(), EndMarker))
            {
                throw new PgpException(10000, "Invalid PEM data.");
            }
            if ((this.scanningHeader && !inBody) && (this.buffer.GetLength() > 0))
            {
                result = this.buffer.ToArray();
                this.buffer.Reset();
                this.scanningHeader = inBody = false;
            }
            else
            {
                result = null;
            }
            return result;
        }
        
        public bool Feed(byte[] input, int start, int count)
        {
            bool result = false;
            if (this.scanningHeader)
            {
                // Takes only as many bytes as the begin marker still lacks, so a marker split
                // across blocks is assembled piece by piece.
                int take = BeginMarker.Length - this.buffer.GetLength();
                if (count < take)
                {
                    take = count;
                }
                
                this.buffer.AppendRange(input, start, start + take);

                if (ByteBuffer.StartsWith(BeginMarker, this.buffer.ToArray()))
                {
                    if (this.buffer.GetLength() == BeginMarker.Length)
                    {
                        this.inBody = true;
                        this.scanningHeader = false;
                        this.buffer.Reset();
                        start += take;
                        count -= take;
                        data = input;
                        offset = start;
                        this.length = count;
                        result = true;
                    }
                    else
                    {
                        // A matching prefix shorter than the marker returns early with zero bytes
                        // and keeps the buffered prefix for the next call.
                        data = ConfigurableBase.EmptyBytes;
                        offset = this.length = 0;
                        return true;
                    }
                }
                else
                {
                    this.scanningHeader = false;
                    // If every buffered byte came from this block, the caller can use its own
                    // block as is; otherwise bytes held from earlier calls are joined with the
                    // rest of this block into a new array.
                    if (take == this.buffer.GetLength())
                    {
                        result = false;
                    }
                    else
                    {
                        this.buffer.AppendRange(input, start + take, start + count);
                        data = this.buffer.ToArray();
                        offset = 0;
                        this.length = data.Length;
                        result = true;
                    }
                }
                this.buffer.Reset();
            }
            // Also reached in the same call that matched the begin marker, with start and count
            // already moved past it.
            if (inBody)
            {
                // The end marker began in an earlier block, so every further byte goes into the
                // buffer and none is returned as body data.
                if (this.buffer.GetLength() > 0)
                {
                    this.buffer.AppendRange(input, start, start + count);
                    if (this.buffer.GetLength() > EndMarker.Length)
                    {
                        byte[] buf = this.buffer.SliceFrom(EndMarker.Length);
                        
                        for (int z = 0; z < buf.Length; z++)
                        {
                            // Anything past the marker length must be space, tab, CR or LF; the
                            // buffer is then cut back so TakeBlock can compare it with the marker.
                            if (buf[z] != 32 && buf[z] != 9 && buf[z] != 13 && buf[z] != 10)
                            {
                                throw new PgpException(10000, "Invalid PEM data.");
                            }
                        }
                        this.buffer.Truncate(EndMarker.Length);
                    }
                    
                    data = ConfigurableBase.EmptyBytes;
                    offset = 0;
                    this.length = 0;
                    return true;
                }

                // Only the last EndMarker.Length + 8 bytes are searched. Example: the end marker
                // is 17 bytes, so with start 0 and count 100 indices 75 to 99 are checked; a
                // hyphen at 90 returns bytes 0 to 89 and buffers bytes 90 to 99.
                for (int i = Math.Max(start, start + count - EndMarker.Length - 8); i < start + count; i++)
                {
                    if (input[i] == 45)
                    {
                        this.buffer.AppendRange(input, i, start + count);
                        if (this.buffer.GetLength() > EndMarker.Length)
                        {
                            byte[] buf2 = this.buffer.SliceFrom(EndMarker.Length);
                            
                            for (int z = 0; z < buf2.Length; z++)
                            {
                                if (buf2[z] != 32 && buf2[z] != 9 && buf2[z] != 13 && buf2[z] != 10)
                                {
                                    throw new PgpException(10000, "Invalid PEM data.");
                                }
                            }
                            this.buffer.Truncate(EndMarker.Length);
                        }
                        
                        data = input;
                        offset = start;
                        this.length = i - start;
                        return true;
                    }
                }
            }
            return result;
        }
    }
}
