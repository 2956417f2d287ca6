/*
 * Static helpers: a uniform random integer below a bound, drawn from one shared cryptographic
 * generator, and uppercase hexadecimal text for a byte array.
 */
using System;
using System.Security.Cryptography;

namespace owo230N
{
    sealed class NeN
    {
        public static int W(int maxValue)
        {
            if (maxValue < 0) throw new ArgumentOutOfRangeException("maxValue");
            // Bounds 0 and 1 both give 0 without drawing.
            if (maxValue <= 1) return 0;

            uint range = (uint)maxValue;
            // Draws at or above the largest multiple of range are rejected, so every remainder is
            // equally likely; for maxValue 10, uint.MaxValue % 10 is 5 and limit is 4294967290.
            uint limit = uint.MaxValue - uint.MaxValue % range;
            byte[] buffer = new byte[4];
            uint value;
            do
            {
                generator.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            }
            while (value >= limit);

            return (int)(value % range);
        }

        public static string A(byte[] data)
        {
            var builder = new System.Text.StringBuilder();

            for (int i = 0; i < data.Length; ++i)
            {
                // Writes the high nibble first, so byte 0x3C becomes "3C".
                builder.Append(HEX_DIGITS[(data[i] & 0xF0) >> 4]);
                builder.Append(HEX_DIGITS[data[i] & 0x0F]);
            }

            return builder.ToString();
        }

        private static char[] HEX_DIGITS =
        {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };
        
        private static RandomNumberGenerator generator = new RNGCryptoServiceProvider();
    }
}
