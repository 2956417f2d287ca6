/*
 * Packs a decimal into two longs. Element [0] holds the low 64 bits of the 96-bit coefficient.
 * Element [1] holds its top 32 bits, the negated scale plus 6176 shifted to bit 49, and bit 63 for
 * the sign. Example: 1.23m has coefficient 123 and scale 2, giving [0]=123 and [1]=6174<<49;
 * -1.23m also sets bit 63.
 */
namespace ApiScript.Translation
{
    internal sealed class DecimalPacker
    {
        public static long[] Pack(decimal c)
        {
            long d = 0L;
            long e = 0L;
            long g = 0L;
            int[] h = decimal.GetBits(c);
            e = (uint)h[0];
            e |= (long)h[1] << 32;
            d = (uint)h[2];
            g = -(long)(h[3] >> 16 & 255);
            long i = g + 6176L;
            d |= i << 49;
            bool j = false;
            j = h[3] < 0;
            long[] l;
            bool m = !j;
            if (!m)
            {
                d |= SignBit;
            }
            long[] n = new long[2];
            n[0] = e;
            n[1] = d;
            l = n;
            return l;
        }

        private static long SignBit = -9223372036854775808L;
    }
}
