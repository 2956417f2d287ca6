/*
 * Holds an integer of any size as a sign plus an array of 32-bit words and renders it as decimal
 * text. A value with no words is stored entirely in sign. Otherwise the words, least significant
 * first, are converted to base 1,000,000,000 digits, which are then expanded into characters nine
 * at a time.
 */
using System;
using System.Globalization;

namespace QueryEngine
{
    internal class LargeInteger
    {
        /// <summary>
        /// Magnitude words, least significant first; null when the whole value is held in sign.
        /// </summary>
        private uint[] bits;
        /// <summary>
        /// When bits is non-null, only whether sign is negative is used; otherwise sign is the
        /// value itself.
        /// </summary>
        private int sign;

        public override string ToString()
        {
            return this.FormatValue(this);
        }

        // Trim off the unnecessary uints in the big number
        internal static int GetTrimmedLength(uint[] words)
        {
            // Drops at most one trailing zero word: [5, 0] gives 1 and [5, 0, 0] gives 2. An empty
            // array throws IndexOutOfRangeException.
            int length = words.Length;
            int toReturn;
            if (words[length - 1] != 0)
            {
                toReturn = length;
            }
            else
            {
                toReturn = length - 1;
            }

            return toReturn;
        }

        private string FormatValue(LargeInteger value)
        {
            if (value.bits == null)
            {
                // With no words, sign itself is the value and is formatted using the current
                // culture.
                return (value.sign).ToString("D", NumberFormatInfo.CurrentInfo);
            }

            int length = LargeInteger.GetTrimmedLength(value.bits);
            int capacity;
            try
            {
                // Each 32-bit word needs less than 10/9 of a nine-digit block, plus slack: length
                // 3 gives capacity 5. Overflow becomes a FormatException.
                capacity = checked(length * 10 / 9 + 2);
            }
            catch (System.OverflowException e)
            {
                throw new FormatException("Format_TooLarge", e);
            }

            uint[] digits = new uint[capacity];
            int count = 0;
            // Horner's method from the most significant word. Each existing base-10^9 digit is
            // multiplied by 2^32 through CombineToLong, the incoming carry is added, and the new
            // carry moves up one digit.
            for (int j = length; --j >= 0;)
            {
                uint carry = value.bits[j];
                for (int l = 0; l < count; l++)
                {
                    ulong combined = (LargeInteger.CombineToLong(digits[l], carry));
                    // 0x3b9aca00 is 1,000,000,000, so each digit holds nine decimal places.
                    digits[l] = (uint) (combined % 0x3b9aca00);
                    carry = (uint) (combined / 0x3b9aca00);
                }

                // carry is below 2^32, so at most two digits are appended: a single word
                // 4000000000 gives digits [0, 4].
                if (carry != 0)
                {
                    digits[count++] = carry % 0x3b9aca00;
                    carry /= 0x3b9aca00;
                    if (carry != 0)
                    {
                        digits[count++] = carry;
                    }
                }
            }

            int size;
            try
            {
                // Nine characters per digit plus one for a minus sign, with one spare slot in the
                // array.
                size = checked(count * 9);
                if ((value.sign < 0))
                {
                    size = checked(size + 1);
                }

                char[] result = new char[checked(size + 1)];
                int l = size;
                // Every digit except the top one is written as exactly nine characters,
                // zero-padded, filling from the end.
                for (int i = 0; i < count - 1; i++)
                    {
                        uint temp = digits[i];
                        for (int j = 0; j < 9; j++)
                        {
                            result[--l] = (char)(48 + (temp % 10)); // UInt32 is unsigned so can't have a sign
                            temp /= 10;
                        }
                    }

                    // The top digit is written without leading zeros, so digits [0, 4] render as
                    // 4000000000.
                    uint index = digits[count - 1];
                    while ((index != 0))
                    {
                        result[--l] = (char)(48 + (index % 10)); // UInt32 is unsigned so can't have a sign
                        index /= 10;
                    }

                    if ((value.sign < 0))
                    {
                        char unary = '-';
                        result[--l] = unary;
                    }

                    // l marks the first character written, so the string spans result[l] up to
                    // size. A single word 5 yields "5".
                    return new string(result, l, (size - l));
            }
            catch (System.OverflowException e)
            {
                throw new FormatException("Format_TooLarge", e);
            }

        }

        /// <summary>
        /// Returns high * 2^32 + low, so CombineToLong(1, 5) is 4294967301.
        /// </summary>
        public static ulong CombineToLong(uint high, uint low)
        {
            return ((ulong) high << 0x20 | low);
        }
    }
}
