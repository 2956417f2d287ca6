/*
 * Exposes static long values: zero, one and the unsigned 32-bit maximum.
 */
namespace rys250J
{
    internal sealed class NumericConstants
    {
        public NumericConstants()
        {
        }

        public static long Zero = 0;
        /// <summary>
        /// Typed as long so that 4294967295 stays positive.
        /// </summary>
        public static long UInt32Max = 0xFFFFFFFF;
        public static long One = 1;
    }
}
