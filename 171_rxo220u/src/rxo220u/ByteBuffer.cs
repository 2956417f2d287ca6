/*
 * Growable byte store whose content is the first count bytes of buffer, an array that starts at
 * 256 bytes. Strings are converted to and from bytes through pO using the encoding name. That name
 * defaults to UTF-8's web name and can be swapped with SetEncoding before Set, Append or
 * GetString.
 */
using System;
namespace rxo220u {
    internal sealed class ByteBuffer {

        private byte[] buffer;
        private int count;
        private String encoding = System.Text.Encoding.UTF8.WebName;

        internal ByteBuffer()
        {
            this.buffer = new byte[256];
        }

        internal ByteBuffer SetEncoding(String encoding)
        {
            this.encoding = encoding;
            return this;
        }

        internal ByteBuffer Set(byte[] bytes, int bstart, int bcnt)
        {
            // The current array is reused only when it is strictly longer than bcnt; otherwise it
            // is replaced by the array that ByteArrays.CopyRange returns.
            if (buffer.Length > bcnt)
            {
                cuW.n(bytes, bstart, buffer, 0, bcnt);
            }
            else
            {
                buffer = ByteArrays.CopyRange(bytes, bstart, bcnt);
            }
            this.count = bcnt;
            return this;
        }

        internal ByteBuffer Set(byte[] bytes, int count)
        {
            return Set(bytes, 0, count);
        }

        internal ByteBuffer Set(byte[] bytes)
        {
            return Set(bytes, bytes.Length);
        }

        internal ByteBuffer Set(String ascii)
        {
            return Set(pO.rL(ascii, encoding));
        }

        internal ByteBuffer Append(String ascii)
        {
            return Append(pO.rL(ascii, encoding));
        }

        internal ByteBuffer Append(byte[] bytes)
        {
            return Append(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// bend is an exclusive end, not a length, so Append(b, 2, 5) adds the three bytes starting
        /// at b[2]. A null array adds nothing.
        /// </summary>
        internal ByteBuffer Append(byte[] bytes, int bstart, int bend)
        {
            if (bytes != null)
            {
                int increase = bend - bstart;
                EnsureCapacity(increase);
                cuW.n(bytes, bstart, buffer, count, increase);
                this.count += increase;
            }
            return this;
        }

        private void EnsureCapacity(int increase)
        {
            // With 200 bytes held and 100 more coming, newcnt is 300, which is above 256. A
            // 375-byte array (300 plus a quarter) then takes over the first 200 bytes.
            int newcnt = count + increase;
            if (buffer.Length < newcnt)
            {
                byte[] newbytes = new byte[newcnt + newcnt / 4];
                cuW.n(buffer, 0, newbytes, 0, count);
                buffer = newbytes;
            }
        }

        internal byte[] ToArray()
        {
            byte[] buf = new byte[count];
            cuW.n(buffer, 0, buf, 0, count);
            return buf;
        }

        /// <summary>
        /// start is inclusive and end is exclusive; both are measured in the array and are not
        /// checked against count.
        /// </summary>
        internal byte[] ToArray(int start, int end)
        {
            byte[] buf = new byte[end - start];
            cuW.n(buffer, start, buf, 0, end - start);
            return buf;
        }

        internal int Length()
        {
            return this.count;
        }

        public String GetString()
        {
            try
            {
                return pO.Y(buffer, 0, count, encoding);
            }
            catch (Exception ex)
            {
                throw new Af("CustomByteBuffer2", pO.Fh(ex), ex);
            }
        }

    }
}
