/*
 * Reads unsigned integers of width 8, 16, 32 or 64 bits and returns each in a type wide enough to
 * stay non-negative. ReadValue covers all four widths. The typed getters cover only the widths
 * whose values fit their return type and hand narrower widths downward, so GetShort takes width 8,
 * GetInt widths 8 and 16, and GetLong widths 8, 16 and 32.
 */
using System;
using fi240Q;

namespace fi240Q
{
    /// <summary>
    /// A vector representing unsigned int type.
    /// 
    /// 如果 bitwidth = 8，UNSIGNED_byte
    /// 如果 bitwidth = 16，char 
    /// 如果 bitwidth = 32，UNSIGNED_int
    /// 如果 bitwidth = 64，UNSIGNED_Long 
    /// </summary>
    internal sealed class UIntVector : FixedWidthVector
    {
        private int bitWidth;

        public UIntVector(heB field, int bitWidth) : base(field)
        {
            this.bitWidth = bitWidth;
        }

        public override object ReadValue(int index)
        {
            object result;
            switch (bitWidth)
            {
                case 8:
                {
                    byte b = valueBuffer.L(index);
                    // Masking with 255 keeps the byte's unsigned value: 0xC8 gives 200 as a short,
                    // not a negative number.
                    result = (short)(b & 255);
                    break;
                }
                case 16:
                {
                    result = (valueBuffer.h(index));
                    break;
                }
                case 32:
                {
                    // The e() value is sign-extended to long and then masked to its low 32 bits,
                    // so -1 becomes 4294967295.
                    long ret = valueBuffer.e(index);
                    result = (long)(4294967295 & ret);
                    break;
                }
                case 64:
                {
                    // Width 64 returns whatever UInt64Mask.v gives for an hGZ built from the n()
                    // value; no typed getter serves this width.
                    hGZ bi = hGZ.F(valueBuffer.n(index));
                    result = UInt64Mask.v(bi);
                    break;
                }
                default:
                    throw new NotImplementedException("Unsupported INT bit width: " + bitWidth);
            }

            return result;
        }

        public override short GetShort(int index)
        {
            byte b;
            short result;
            if (bitWidth != 8)
            {
                throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
            }

            b = valueBuffer.L(index);
            result = (short)(b & 255);

            return result;
        }

        public override int GetInt(int index)
        {
            int result;
            if (bitWidth == 8)
            {
                result = this.GetShort(index);
            }
            else
            {
                if (bitWidth != 16)
                {
                    throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
                }

                result = (int)this.valueBuffer.h(index);
            }

            return result;
        }

        /// <summary>
        /// Width 32 repeats ReadValue's masking, so a stored -1 is returned as 4294967295L.
        /// </summary>
        public override long GetLong(int index)
        {
            long l;
            long result;
            if (bitWidth == 8)
            {
                result = GetShort(index);
            }
            else if (bitWidth == 16)
            {
                result = valueBuffer.h(index);
            }
            else
            {
                if (bitWidth != 32)
                {
                    throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
                }

                l = valueBuffer.e(index);
                result = 4294967295L & l;
            }

            return result;
        }

        public override object GetValue(int index)
        {
            object result = ReadValue(index);
            return result;
        }

        /// <summary>
        /// Shared by every instance; static initialization finishes before any ReadValue call uses
        /// it.
        /// </summary>
        private static hGZ UInt64Mask = new hGZ("ffffffffffffffff", 16); // 通过构造函数创建一个 hGZ 对象，并传入一个 16 进制字符串

    }
}
