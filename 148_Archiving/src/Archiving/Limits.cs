/*
 * Holds shared long bounds, including the largest unsigned 32-bit value.
 */
namespace Archiving
{
    internal sealed class Limits
    {
        public static long Zero = 0L;
        public static long MaxUInt32 = 4294967295L;
        public static long One = 1L;
    }
}
