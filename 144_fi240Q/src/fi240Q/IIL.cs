/*
 * Static helpers that draw a random int from one shared Random and render bytes as uppercase
 * hexadecimal, two characters per byte.
 */
namespace fi240Q
{
    using System;
    using System.Text;

    // Random number and hexadecimal helpers.
    internal sealed class IIL
    {
        private static char[] HexDigits = new char[]
        {
            '0',
            '1',
            '2',
            '3',
            '4',
            '5',
            '6',
            '7',
            '8',
            '9',
            'A',
            'B',
            'C',
            'D',
            'E',
            'F'
        };

        private static Random sRandom = new Random();

        /// <summary>
        /// Get a random number below the limit.
        /// </summary>
        public static int I(int limit)
        {
            // The result lies in [0, limit). A limit of 0 gives 0, and a negative limit makes
            // Random.Next throw.
            return IIL.sRandom.Next(0, limit);
        }

        /// <summary>
        /// Transform bytes to a hexadecimal string.
        /// </summary>
        public static string r(byte[] buf)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < buf.Length; i++)
            {
                // High nibble first, then low nibble, so {0xAB} becomes "AB" and {0x0F, 0x10}
                // becomes "0F10".
                stringBuilder.Append(IIL.HexDigits[(buf[i] & 0xFF) >> 4]);
                stringBuilder.Append(IIL.HexDigits[buf[i] & 0xF]);
            }

            return stringBuilder.ToString();
        }
    }
}
