using System;
using fi240Q;

namespace fi240Q
{
    /// <summary>
    /// A vector representing Boolean type. 
    /// 
    /// Each value is one bit of the value buffer, counted from the lowest bit of each byte.
    /// </summary>
    internal sealed class BitVector : FixedWidthVector
    {
        public BitVector(heB A_0) : base(A_0)
        {
        }

        /// <summary>
        /// Values follow the same bit numbering as the validity bitmap; element 9 is bit 1 of byte
        /// 1.
        /// </summary>
        public override object ReadValue(int p)
        {
            bool result;
            // GetObject has already checked for null, but direct GetValue calls read a null as
            // false.
            if (IsNull(p))
            {
                result = false;
            }
            else
            {
                result = GetBit(p) != 0;
            }

            return result;
        }

        public override object GetValue(int p)
        {
            object result = ReadValue(p);
            return result;
        }

        private int GetBit(int p)
        {
            int index = p >> 3;
            byte b = this.valueBuffer.L(index);
            int rem = p & 7;
            return b >> rem & 1;
        }
    }
}
