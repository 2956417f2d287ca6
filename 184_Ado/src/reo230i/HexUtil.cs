/*
 * Static helpers that return a random integer from one shared Random and encode a byte array as
 * uppercase hex.
 */
using System;

namespace reo230i
{
    sealed class HexUtil
    {
        private static char[] HexDigits = new char[] {'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F'};
        private static Random Rng = new Random();

        public static int NextInt(int max)
        {
            // Returns a value from 0 to max - 1. A max of 0 yields 0, and a negative max makes
            // Random throw.
            return Rng.Next(0, max);
        }

        public static string ToHex(byte[] data)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int index = 0;
            while (index < data.Length)
            {
                // Writes the high nibble first, giving two characters per byte, so 0x3C becomes
                // "3C".
                builder.Append(HexDigits[(data[index] & 0xFF) >> 4]);
                builder.Append(HexDigits[data[index] & 15]);
                index++;
            }
            return builder.ToString();
        }
    }
}
