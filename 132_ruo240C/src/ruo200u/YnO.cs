/*
 * Wraps a Yup instance with byte-oriented helpers: input methods, size adjusters, indexed reads,
 * and a string view through YKd.HW. Most methods return 0 as a status. Null or non-positive inputs
 * are ignored rather than thrown. Equals compares the string view when given a string and falls
 * back to reference equality otherwise.
 */
using System;
namespace ruo200u
{
    internal sealed class YnO
    {
        private Yup buffer;
        public YnO()
        {
            buffer = new Yup();
        }
        /// <summary>
        /// Null data is ignored; non-null data goes to buffer.e, the same call G(int) uses with a
        /// zero-filled array.
        /// </summary>
        public int S(byte[] data)
        {
            int result;
            bool isNull = data == null;
            if (!isNull)
            {
                buffer.e(data);
            }
            result = 0;
            return result;
        }
        /// <summary>
        /// A count of zero or less leaves the buffer untouched; otherwise data, 0 and count go to
        /// buffer.K.
        /// </summary>
        public int M(byte[] data, int count)
        {
            int result;
            bool empty = count <= 0;
            if (!empty)
            {
                buffer.K(data, 0, count);
            }
            result = 0;
            return result;
        }
        /// <summary>
        /// A null argument calls j() instead, which runs buffer.S().
        /// </summary>
        public int p(byte[] data)
        {
            int result;
            bool hasData = !(data == null);
            if (!hasData)
            {
                result = j();
            }
            else
            {
                buffer.K(data);
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// Null data behaves like p(null); a negative offset is ignored but still returns 0.
        /// </summary>
        public int W(byte[] data, int offset)
        {
            int result;
            bool check = !(data == null);
            if (!check)
            {
                result = j();
            }
            else
            {
                check = offset < 0;
                if (!check)
                {
                    buffer.S(data, offset);
                }
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// The cast keeps only the low 8 bits, so a character above 255 is not passed on as itself.
        /// </summary>
        public int K(char value)
        {
            buffer.G((byte)value);
            int result = 0;
            return result;
        }
        public int F(byte value)
        {
            buffer.G(value);
            int result = 0;
            return result;
        }
        public int G(int offset, int length)
        {
            buffer.K(buffer.G(offset, length));
            int result = 0;
            return result;
        }
        /// <summary>
        /// A null argument compares as "".
        /// </summary>
        public bool N(string text)
        {
            bool result;
            bool hasText = !(text == null);
            if (!hasText)
            {
                text = "";
            }
            result = c().Equals(text);
            return result;
        }
        public string c()
        {
            string text = YKd.HW(buffer.K());
            return text;
        }
        public byte[] a()
        {
            byte[] bytes = buffer.K();
            return bytes;
        }
        public byte[] Y()
        {
            byte[] bytes = buffer.N();
            return bytes;
        }
        public int j()
        {
            buffer.S();
            int result = 0;
            return result;
        }
        public int H()
        {
            int length = buffer.F();
            return length;
        }
        /// <summary>
        /// Returns null for a position outside 0 to H()-1, where H() is buffer.F().
        /// </summary>
        public byte[] M(int position)
        {
            byte[] result;
            bool inRange = position >= 0 && position < H();
            if (!inRange)
            {
                result = null;
            }
            else
            {
                result = buffer.O(position);
            }
            return result;
        }
        /// <summary>
        /// An index at or past buffer.F() yields '\0'.
        /// </summary>
        public char e(int index)
        {
            char result;
            bool inRange = index < buffer.F();
            if (!inRange)
            {
                result = '\0';
            }
            else
            {
                result = (char)buffer.W(index);
            }
            return result;
        }
        /// <summary>
        /// Equal sizes return at once. A larger size hands off to G(0, length). A smaller one calls
        /// K(' ') once per missing position: for a size of 3 and a length of 5, K(' ') runs twice.
        /// </summary>
        public int i(int length)
        {
            int current = buffer.F();
            if (current == length)
            {
                return 0;
            }
            if (current > length)
            {
                return G(0, length);
            }
            for (int position = current; position < length; position++)
            {
                this.K(' ');
            }
            return 0;
        }
        /// <summary>
        /// Uses zero bytes where i(int) uses spaces: a size of 3 and a length of 5 passes new
        /// byte[2] to buffer.e. A larger size goes through buffer.D(length) instead.
        /// </summary>
        public void G(int length)
        {
            int current = buffer.F();
            if (current == length)
            {
                return;
            }
            if (current > length)
            {
                buffer.D(length);
            }
            else
            {
                buffer.e(new byte[length - current]);
            }
        }
        /// <summary>
        /// count is clamped to buffer.F() before buffer.O(count) is passed to buffer.K.
        /// </summary>
        public int D(int count)
        {
            int result;
            bool within = count <= buffer.F();
            if (!within)
            {
                count = buffer.F();
            }
            buffer.K(buffer.O(count));
            result = 0;
            return result;
        }
        public override bool Equals(object other)
        {
            bool result;
            bool notText = !(other is string);
            if (!notText)
            {
                result = N((string)other);
            }
            else
            {
                result = base.Equals(other);
            }

            return result;
        }
        /// <summary>
        /// The hash stays identity-based, matching the reference comparison used for non-string
        /// arguments.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            return hash;
        }
    }
}
