/*
 * Reads one field-node entry of a record batch and the body data it locates. One value of the
 * entry gives the data's start relative to the body, and another gives the data's size in bytes.
 * The typed readers index into the data from that start. The integer readers compare the element's
 * starting byte with that size and throw a bare System.Exception when it falls beyond.
 */
using System;

namespace DataProviders
{
    /// <summary>
    /// manage arrow buffer
    /// </summary>
    internal class NumericVector : BufferSlice
    {
        /// <summary>
        /// start offset
        /// </summary>
        private int dataOffset;

        /// <summary>
        /// capacity
        /// </summary>
        private long capacity;

        /// <summary>
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="f"></param>
        public NumericVector(int a, int b, byte[] c, int f) : base(a, c, f)
        {
            // Example: a version-4 entry holding 16 then 64, with a body offset of 208, gives
            // dataOffset 224 and capacity 64.
            this.capacity = this.ReadCapacity();
            this.dataOffset = b + (int) this.ReadLength();
        }

        /// <summary>
        /// get offset
        /// </summary>
        /// <returns></returns>
        public int GetPosition()
        {
            int a = this.dataOffset;
            return a;
        }

        /// <summary>
        /// get length
        /// </summary>
        /// <returns></returns>
        public long ReadLength()
        {
            long a;
            // Versions 1 and 2 put the start 8 bytes into a 24-byte entry and the size 8 bytes
            // after that. Later versions use a 16-byte entry with the start first.
            bool b = this.version != 1 && this.version != 2;
            if (!b)
            {
                a = LittleEndianReader.D(this.buffer, this.tableOffset + 8);
            }
            else
            {
                a = LittleEndianReader.D(this.buffer, this.tableOffset);
            }
            return a;
        }

        /// <summary>
        /// get capacity
        /// </summary>
        /// <returns></returns>
        public long ReadCapacity()
        {
            long a;
            // Same version split as ReadLength, one value further into the entry.
            bool b = this.version != 1 && this.version != 2;
            if (!b)
            {
                a = LittleEndianReader.D(this.buffer, this.tableOffset + 16);
            }
            else
            {
                a = LittleEndianReader.D(this.buffer, this.tableOffset + 8);
            }
            return a;
        }

        /// <summary>
        /// get value
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public byte ReadByte(int a)
        {
            byte thisb;
            // The index is a byte offset here, so a must be below capacity.
            bool inRange = a < this.capacity;
            if (!inRange)
            {
                throw new System.Exception();
            }
            thisb = this.buffer[this.dataOffset + a];
            return thisb;
        }

        /// <summary>
        /// get value
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public short ReadShort(int a)
        {
            short H;
            // Only the element's first byte offset, a * 2, is compared with capacity.
            bool inRange = a * 2 < this.capacity;
            if (!inRange)
            {
                throw new System.Exception();
            }
            H = (short) LittleEndianReader.N(this.buffer, this.dataOffset + a * 2);
            return H;
        }

        /// <summary>
        /// get value
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public int ReadInt(int a)
        {
            int I;
            // Example: a capacity of 64 accepts a up to 15, since 15 * 4 = 60, and a = 16 throws.
            bool inRange = a * 4 < this.capacity;
            if (!inRange)
            {
                throw new System.Exception();
            }
            I = LittleEndianReader.T(this.buffer, this.dataOffset + a * 4);
            return I;
        }

        /// <summary>
        /// get value
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public long ReadLong(int a)
        {
            long T;
            // Element a starts at byte a * 8, so with a capacity of 64, a = 8 is the first index
            // that throws.
            bool inRange = a * 8 < this.capacity;
            if (!inRange)
            {
                throw new System.Exception();
            }
            T = LittleEndianReader.D(this.buffer, this.dataOffset + a * 8);
            return T;
        }

        /// <summary>
        /// get value
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public float ReadFloat(int a)
        {
            // No capacity check is made here. BitConverter reads in the platform's byte order
            // rather than through LittleEndianReader.
            float h = BitConverter.ToSingle(this.buffer, this.dataOffset + a * 4);
            return h;
        }

        /// <summary>
        /// get value
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public double ReadDouble(int a)
        {
            // Like ReadFloat, this read is not checked against capacity and uses the platform's
            // byte order, starting at byte a * 8.
            double p = BitConverter.ToDouble(this.buffer, this.dataOffset + a * 8);
            return p;
        }

        /// <summary>
        /// get value
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public char ReadChar(int a)
        {
            // Reuses ReadShort, so the same 2-byte stride and capacity check apply before the bits
            // are reinterpreted as a char.
            char N = (char) this.ReadShort(a);
            return N;
        }

        /// <summary>
        /// get value
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public byte[] ReadBytes(int a, int b)
        {
            byte[] bytes = new byte[b];
            // a is a byte offset, not an element index. b bytes are copied into a new array with
            // no capacity check.
            ArrayCopier.O(this.buffer, this.dataOffset + a, bytes, 0, b);
            byte[] bArray = bytes;
            return bArray;
        }
    }
}
