/*
 * Renders byte arrays as uppercase hexadecimal text, two characters per byte with no separators,
 * and offers one shared random integer source.
 */
using System;
using System.Text;
namespace DataProvider
{
    internal sealed class HexUtil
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

        private static Random random = new Random();

        public static int RandomBelow(int max)
        {
            // The result lies between 0 and max minus 1; a max of 0 yields 0.
            return HexUtil.random.Next(0, max);
        }

        public static string ToHex(byte[] data)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                // The high nibble comes first, then the low one: byte 171 gives indexes 10 and 11,
                // so "AB". An empty array yields an empty string.
                stringBuilder.Append(HexUtil.HexDigits[(data[i] & 255) >> 4]);
                stringBuilder.Append(HexUtil.HexDigits[data[i] & 15]);
            }

            return stringBuilder.ToString();
        }
    }
}
