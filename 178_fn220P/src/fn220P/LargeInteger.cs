/*
 * Formats a signed integer of any size as decimal text. A value is either the int sign alone, when
 * bits is null, or a magnitude in 32-bit words with bits[0] the least significant word, and sign
 * used only for its sign. Format converts the words into base-10^9 chunks, most significant word
 * first, and then writes nine digits per chunk from the right.
 */
using System;
using System.Globalization;
namespace fn220P {
    internal class LargeInteger {
        public override string ToString() {
            return Format(this);
        }
        /// <summary>
        /// Drops at most one word: a zero top word reduces the count by one, so {5, 0} gives 1
        /// while {5, 0, 0} gives 2.
        /// </summary>
        internal static int Q(uint[] bits) {
            int length = bits.Length;
            int used;
            if (bits[length - 1] != 0u) {
                used = length;
            }
            else {
                used = length - 1;
            }
            return used;
        }
        private string Format(LargeInteger value) {
            string result;
            if (value.bits == null) {
                // With no word array the whole value is in sign, so the standard integer "D"
                // format in the current culture is used.
                result = value.sign.ToString("D", System.Globalization.NumberFormatInfo.CurrentInfo);
            }
            else {
                int length = Q(value.bits);
                int capacity;
                try {
                    // One 32-bit word holds under 10 decimal digits, a little more than one
                    // 9-digit chunk, so length * 10 / 9 + 2 chunks are enough.
                    capacity = checked(length * 10 / 9 + 2);
                }
                catch (System.OverflowException ex) {
                    throw new System.FormatException("Format_TooLarge", ex);
                }
                uint[] chunks = new uint[capacity];
                int count = 0;
                // Horner's scheme in base 10^9: each pass multiplies the number built so far by
                // 2^32 and adds the next word. x(chunk, carry) forms chunk * 2^32 + carry; the
                // remainder by 10^9 stays in the chunk and the quotient carries to the next. For
                // bits {0, 1}, which is 2^32, the first pass gives chunks {1}; the second gives
                // 4294967296, leaving 294967296 and carrying 4, so the chunks are {294967296, 4}.
                for (int index = length - 1; index >= 0; index--) {
                    uint carry = value.bits[index];
                    for (int chunk = 0; chunk < count; chunk++) {
                        ulong combined = x(chunks[chunk], carry);
                        chunks[chunk] = (uint)(combined % 1000000000ul);
                        carry = (uint)(combined / 1000000000ul);
                    }
                    // The carry left over is below 2^32, about 4.29 * 10^9, so it takes at most
                    // two new chunks.
                    if (carry != 0u) {
                        chunks[count++] = carry % 1000000000u;
                        carry /= 1000000000u;
                        if (carry != 0u) {
                            chunks[count++] = carry;
                        }
                    }
                }
                int size;
                char[] chars;
                try {
                    // Nine characters per chunk plus one for a minus sign bound the length; the
                    // array gets one extra slot.
                    size = checked(count * 9);
                    if (value.sign < 0) {
                        size = checked(size + 1);
                    }
                    chars = new char[checked(size + 1)];
                }
                catch (System.OverflowException ex) {
                    throw new System.FormatException("Format_TooLarge", ex);
                }
                int position = size;
                // Lower chunks are written as exactly nine digits, leading zeros included, so
                // 294967296 stays nine characters while the top chunk 4 is written without
                // padding, giving "4294967296".
                for (int chunk = 0; chunk < count - 1; chunk++) {
                    uint digits = chunks[chunk];
                    for (int digit = 0; digit < 9; digit++) {
                        chars[--position] = (char)(48u + digits % 10u);
                        digits /= 10u;
                    }
                }
                uint last = chunks[count - 1];
                while (last != 0u) {
                    chars[--position] = (char)(48u + last % 10u);
                    last /= 10u;
                }
                if (value.sign < 0) {
                    chars[--position] = '-';
                }
                // Digits were filled from the end, so the text runs from the last written position
                // to size.
                result = new string(chars, position, size - position);
            }
            return result;
        }
        public static ulong x(uint high, uint low) {
            return (ulong)high << 32 | low;
        }
        private int sign;
        private uint[] bits;
    }
}
