/*
 * Long constants zero, one and the largest unsigned 32-bit value.
 */
namespace QueryRewriting
{
    internal sealed class NumericLimits
    {
        public static long Zero = 0L;
        public static long MaxUInt32 = 4294967295L;
        public static long One = 1L;
    }
}
