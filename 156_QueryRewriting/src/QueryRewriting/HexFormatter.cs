/*
 * Formats values as text for logs: a long array becomes a bracketed, comma-separated list, and a
 * byte array becomes uppercase hex with two digits per byte.
 */
namespace QueryRewriting
{
    using System.Text;

    internal sealed class HexFormatter
    {
        public static string FormatLongArray(long[] array)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < array.Length; i++)
            {
            	// The separator goes before every element except the first, so {1, 2} gives "[1,
            	// 2]" and an empty array gives "[]".
            	if (sb.Length > 0) { sb.Append(", "); }
                sb.Append(array[i]);
            }
            string sbres = "[" + sb.ToString() + "]";
            return sbres;
        }

        public static int SwapEndianness(int x)
        {
            int l = CryptoEngine.RandomBelow(x);
            return l;
        }

        private static char[] HexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        
        public static string ToHexString(byte[] bytes)
        {
            StringBuilder hex = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                // High nibble first: byte 0x3C gives "3C".
                hex.Append(HexDigits[(bytes[i] & 0xFF) >> 4]);
                hex.Append(HexDigits[bytes[i] & 0x0F]);
            }
            
            string res = hex.ToString();
            return res;
        }
    }
}
