/*
 * Holds one unsigned 64-bit value and gives it arithmetic, bitwise and byte-conversion operations.
 * Nearly every operation returns a new dCn and leaves both operands unchanged. Only the v
 * overloads and the parameterless Y overwrite the stored value, so a change seen by every holder
 * of a shared instance can come only through those. Sums, differences and products wrap modulo
 * 2^64 in C#'s default unchecked context, and the hashing code that uses this type counts on that.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace dds240O
{
    // -------------------------------------------------------------------------
    internal sealed class dCn
    {
        // wraps the 64bit value, takes care of all unsigned arithmetic
        ulong word;

        // -------------------------------------------------------------
        public dCn()
        {
            word = 0;
        }

        // -------------------------------------------------------------
        //  initializes from given value
        //
        public dCn(ulong _value)
        {
            word = _value;
        }

        // -------------------------------------------------------------
        /// initializes this new instance of the dCn class from
        /// the specified array of bytes.  data must be at least
        /// eight (8) bytes in length.  
        public dCn(byte[] _data, int _offset)
            : this(_data, _offset, 8)
        {

        }

        // -------------------------------------------------------------
        /// initializes this new instance of the UInt64 value from 
        /// the specified array of bytes

        public dCn(byte[] _data, int _offset, int _size)
        {

            // How the bytes are combined is decided by IWz.EH; callers in this document pass sizes
            // of 8 or 2.
            word = (ulong) IWz.EH(_data, _offset, _size);
        }

        // -------------------------------------------------------------
        public void v(byte[] _data, int _offset)
        {
            v(_data, _offset, 8);
        }

        public void v(byte[] _data, int _offset, int _size)
        {
            // Overwrites this instance in place, unlike the arithmetic methods, so every reference
            // to it sees the new value.
            word = (ulong) IWz.EH(_data, _offset, _size);
        }

        // -------------------------------------------------------------
        public byte[] F()
        {
            // Writes the most significant byte first: 0x0102030405060708 gives bytes 01 02 03 04
            // 05 06 07 08.
            byte[] bytes = new Byte[8];
            bytes[ 7] = (byte)((word ) & (ulong)0xff);
            bytes[ 6] = (byte)((word >> 8) & (ulong)0xff);
            bytes[ 5] = (byte)((word >> 16) & (ulong)0xff);
            bytes[ 4] = (byte)((word >> 24) & (ulong)0xff);
            bytes[ 3] = (byte)((word >> 32) & (ulong)0xff);
            bytes[ 2] = (byte)((word >> 40) & (ulong)0xff);
            bytes[ 1] = (byte)((word >> 48) & (ulong)0xff);
            bytes[ 0] = (byte)((word >> 56) & (ulong)0xff);
            return bytes;
        }

        // -------------------------------------------------------------
        public ulong B()
        {
            ulong tempValue = word;
            return tempValue;
        }

        // -------------------------------------------------------------
        public void Y() {
            // Clears in place, so accumulators are zeroed without being replaced.
            word = 0;
        }

        // -------------------------------------------------------------
        public dCn n(dCn value)
        {
            dCn tempValue = new dCn();
            tempValue.word = this.word + value.word;

            return tempValue;
        }

        // -------------------------------------------------------------
        public dCn i(uint value)
        {
            dCn tempValue = new dCn();
            // Wraps on overflow: 2^64 - 1 plus 1 gives 0.
            tempValue.word = this.word + value;
            return tempValue;
        }

        // -------------------------------------------------------------
        public dCn T(dCn value)
        {
            dCn tempValue = new dCn();
            tempValue.word = this.word - value.word;
            return tempValue;
        }

        // -------------------------------------------------------------
        public dCn h(int value)
        {
            dCn tempValue = new dCn();
            // A negative argument converts to a huge ulong, so h(-1) adds one modulo 2^64.
            tempValue.word = this.word - (ulong) value;
            return tempValue;
        }

        // -------------------------------------------------------------
        public dCn d(dCn value)
        {
            dCn tempValue = new dCn();
            tempValue.word = this.word * value.word;
            return tempValue;
        }

        // -------------------------------------------------------------
        public dCn C(int value)
        {
            dCn tempValue = new dCn();
            // As in h, a negative argument becomes a large ulong before the multiply, so the
            // result wraps.
            tempValue.word = this.word * ((ulong) value);
            return tempValue;
        }

        // -------------------------------------------------------------
        static public dCn d(uint x, uint y)
        {
            dCn tempValue = new dCn();
            // Both factors are widened before multiplying, so the full product always fits: (2^32
            // - 1)^2 is below 2^64.
            tempValue.word = (ulong) x * (ulong) y;
            return tempValue;
        }

        // -------------------------------------------------------------
        public dCn Y(dCn value)
        {
            dCn tempValue = new dCn();

            // A zero divisor throws DivideByZeroException.
            tempValue.word = this.word % value.word;
            return tempValue;
        }

        // -------------------------------------------------------------
        public dCn P(int value)
        {
            dCn tempValue = new dCn();
            // For a ulong, C# uses only the low six bits of the shift count, so P(64) returns the
            // value unchanged rather than zero.
            tempValue.word = this.word >> value;
            return tempValue;
        }

        // -------------------------------------------------------------
        public dCn s(dCn value)
        {
            dCn tempValue = new dCn();
            tempValue.word = this.word & value.word;
            return tempValue;
        }

        // -------------------------------------------------------------
        public dCn J(dCn value)
        {
            dCn tempValue = new dCn();
            tempValue.word = this.word ^ value.word;
            return tempValue;
        }

        // -------------------------------------------------------------
        public int m(dCn value)
        {
            // Returns a negative, zero or positive number by unsigned order, so callers test the
            // sign, not -1 or 1.
            int returnValue = this.word.CompareTo(value.word);
            return returnValue;
        }

        // -------------------------------------------------------------
        public override string ToString()
        {
            // Passes the big-endian bytes from F to IWz.Jb.
            string returnValue = IWz.Jb(this.F());
            return returnValue;
        }
    } // class

}
