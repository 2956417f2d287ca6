/*
 * Reads signed integers of width 8, 16, 32 or 64 bits, with the width fixed at construction.
 * ReadValue boxes a value for any of the four widths. The typed getters form a widening chain:
 * each getter reads its own width and hands narrower widths to the next smaller getter, so GetLong
 * works for every width and GetByte only for 8 bits. Asking for a type narrower than the stored
 * width throws ArgumentException.
 */
using System;
using fi240Q;

namespace fi240Q
{
    /// <summary>
    /// A vector representing Int type.
    /// 
    /// 如果 bitwidth = 8，表示 Java 中的 byte    --- 8  bits
    /// 如果 bitwidth = 16，表示 Java 中的 short   --- 16 bits
    /// 如果 bitwidth = 32，表示 Java 中的 int     --- 32 bits
    /// 如果 bitwidth = 64，表示 Java 中的 long    --- 64 bits
    /// </summary>
    internal sealed class IntVector : FixedWidthVector
    {
        private int bitWidth;

        public IntVector(heB key, int bitWidth) : base(key)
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
                    // The raw byte is reinterpreted as signed: 0x7F stays 127, while 0x80 becomes
                    // -128 and 0xFF becomes -1.
                    byte b = valueBuffer.L(index);
                    result = (sbyte)(b);
                    break;
                }
                case 16:
                {
                    result = (valueBuffer.j(index));
                    break;
                }
                case 32:
                {
                    result = (valueBuffer.e(index));
                    break;
                }

                case 64:
                {
                    result = (valueBuffer.n(index));
                    break;
                }

                // Unlike the date and float vectors, an unknown width throws ArgumentException
                // rather than NotImplementedException.
                default:
                    throw new ArgumentException("Unsupported INT bit width: " + bitWidth);
            }

            return result;
        }

        public override sbyte GetByte(int index)
        {
            sbyte result;
            if (bitWidth != 8)
            {
                throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
            }

            byte b = valueBuffer.L(index);
            result = (sbyte)(b);

            return result;
        }

        /// <summary>
        /// Width 8 widens the sbyte from GetByte and keeps its sign, so 0xFE gives -2. Width 16
        /// reads valueBuffer.j, and widths 32 and 64 throw.
        /// </summary>
        public override short GetShort(int index)
        {
            short result;
            if (bitWidth == 8)
            {
                result = this.GetByte(index);
            }
            else
            {
                if (bitWidth != 16)
                {
                    throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
                }

                result = valueBuffer.j(index);
            }

            return result;
        }

        /// <summary>
        /// Chains down: width 8 goes through GetByte and width 16 through GetShort, each
        /// sign-extended into int. Only width 32 reads valueBuffer.e here.
        /// </summary>
        public override int GetInt(int index)
        {
            int result;
            if (bitWidth == 8)
            {
                result = this.GetByte(index);
            }
            else if (bitWidth == 16)
            {
                result = GetShort(index);
            }
            else
            {
                if (bitWidth != 32)
                {
                    throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
                }

                result = (int)this.valueBuffer.e(index);
            }

            return result;
        }

        /// <summary>
        /// Handles all four widths; an 8-bit 0xFF comes back as -1L through GetByte, and a 32-bit
        /// element passes through GetInt before widening to long.
        /// </summary>
        public override long GetLong(int index)
        {
            long result;
            if (bitWidth == 8)
            {
                result = this.GetByte(index);
            }
            else if (bitWidth == 16)
            {
                result = GetShort(index);
            }
            else if (bitWidth == 32)
            {
                result = GetInt(index);
            }
            else
            {
                if (bitWidth != 64)
                {
                    throw new ArgumentException("Unsupported conversion with bit width: " + bitWidth);
                }

                result = this.valueBuffer.n(index);
            }

            return result;
        }

        /// <summary>
        /// Same as ReadValue, so there is no IsNull check on this path.
        /// </summary>
        public override object GetValue(int index)
        {
            object result = ReadValue(index);
            return result;
        }
    }
}
