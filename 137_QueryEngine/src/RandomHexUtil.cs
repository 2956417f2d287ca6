/*
 * Small static helpers for random integers and uppercase hex strings.
 */
using System;
using System.Text;

namespace QueryEngine
{
    internal sealed class RandomHexUtil
    {
        public RandomHexUtil() { }

        public static int RandomBelow(int max) { return random.Next(0, max); }
        /// <summary>
        /// Emits two uppercase digits per byte, high nibble first, so 0x3C gives 3C. An empty array
        /// gives an empty string.
        /// </summary>
        public static string ToHex(byte[] data) { StringBuilder builder = new StringBuilder(); for (int i = 0; i < data.Length; i++) { builder.Append(HexDigits[(data[i] & 0xF0) >> 4]); builder.Append(HexDigits[(data[i] & 0x0F)]); } return builder.ToString(); }

        private static   readonly   char[]  HexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        private static   System.Random random = new Random();
    }
}
