/*
 * Growable byte buffer in which only the first length bytes of the backing array count as content.
 * Load replaces the content, the Append methods add to it, and ToArray, GetRange and GetString
 * read it back. Text goes through the encoding name stored by WithEncoding, which is UTF-8 unless
 * changed. The Load and Append methods return the same instance so that calls can be chained.
 */
using System;

namespace DataProvider {
    using System;

    internal sealed class ByteBuffer2 {
        internal ByteBuffer2()
{
            buffer = new byte[256];
        }

        internal ByteBuffer2 WithEncoding(string encodingName)
{
            encoding = encodingName;
            ByteBuffer2 result = this;
            return result;
        }

        /// <summary>
        /// When the backing array is strictly larger than count, the bytes go into it in place;
        /// otherwise the array is replaced by what ByteArrayUtil.Slice returns. In both cases
        /// length becomes count.
        /// </summary>
        internal ByteBuffer2 Load(byte[] data, int offset, int count)
{
            ByteBuffer2 result;
            bool tooSmall = buffer.Length <= count;
            if (!tooSmall) {
                Clock.U(data, offset, buffer, 0, count);
            } else {
                buffer = ByteArrayUtil.Slice(data, offset, count);
            }

            length = count;
            result = this;
            return result;
        }

        internal ByteBuffer2 LoadLength(byte[] data, int count)
{
            ByteBuffer2 result = Load(data, 0, count);
            return result;
        }

        internal ByteBuffer2 LoadAll(byte[] data)
{
            ByteBuffer2 result = LoadLength(data, data.Length);
            return result;
        }

        internal ByteBuffer2 LoadText(string text)
{
            ByteBuffer2 result = this.LoadAll(StringUtil.rk(text, encoding));
            return result;
        }

        internal ByteBuffer2 AppendText(string text)
{
            ByteBuffer2 result = AppendBytes(StringUtil.rk(text, encoding));
            return result;
        }

        internal ByteBuffer2 AppendBytes(byte[] data)
{
            ByteBuffer2 result = AppendRange(data, 0, data.Length);
            return result;
        }

        /// <summary>
        /// end is exclusive, so start 2 and end 6 add four bytes. Null data leaves the buffer
        /// unchanged, and capacity is secured before the bytes are placed after the current
        /// content.
        /// </summary>
        internal ByteBuffer2 AppendRange(byte[] data, int start, int end)
{
            ByteBuffer2 result;
            bool hasData = data != null;
            if (hasData) {
                int count = end - start;
                EnsureCapacity(count);
                Clock.U(data, start, buffer, length, count);
                length += count;
            }

            result = this;
            return result;
        }

        private void EnsureCapacity(int extra)
{
            int needed = length + extra;
            bool enough = buffer.Length >= needed;
            if (!enough) {
                // Grows to a quarter more than is needed: length 250 plus 100 extra needs 350, so
                // the new array holds 437 bytes. Only the first length bytes are carried over.
                byte[] grown = new byte[needed + ((needed / 4))];
                Clock.U(buffer, 0, grown, 0, length);
                buffer = grown;
            }

        }

        internal byte[] ToArray()
{
            // Allocates exactly length bytes, so unused capacity is never returned.
            byte[] copy = new byte[length];
            Clock.U(buffer, 0, copy, 0, length);
            byte[] result = copy;
            return result;
        }

        internal byte[] GetRange(int start, int end)
{
            byte[] copy = new byte[end - start];
            Clock.U(buffer, start, copy, 0, end - start);
            byte[] result = copy;
            return result;
        }

        internal int GetLength()
{
            int result = length;
            return result;
        }

        public string GetString()
{
            try {
                return StringUtil.N(buffer, 0, length, encoding);
            } catch (Exception ex) {
                throw new DetailedException("CustomByteBuffer2", StringUtil.xB((Exception)ex), (Exception)ex);
            }
        }


        private byte[] buffer;


        private int length;


        private string encoding = (System.Text.Encoding.UTF8.WebName);
    }

}
