/*
 * Static, non-readonly long fields: zero, one and the unsigned 32-bit maximum.
 */
namespace QueryRewriting
{
    internal sealed class NumericConstants
    {
        public static long Zero = 0L;

        public static long UInt32Max = 4294967295L;

        public static long One = 1L;
    }
}
