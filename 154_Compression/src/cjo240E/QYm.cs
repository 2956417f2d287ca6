/*
 * Holds three public, mutable static long fields shared by all callers.
 */
namespace cjo240E
{
    internal sealed class QYm
    {
        /// <summary>
        /// No initializer, so A starts at zero.
        /// </summary>
        public static long A;
        public static long U = 4294967295L;
        public static long c = 1L;
    }
}
