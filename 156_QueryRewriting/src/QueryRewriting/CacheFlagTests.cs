/*
 * Static helpers that report whether one fixed bit mask (2, 4, 8 or 16) is set in an integer.
 */
namespace QueryRewriting
{
    internal class CacheFlagTests
    {
        public CacheFlagTests()
        {
        }

        public static bool HasBitTwo(int flags)
        {
            // For flags 6, 6 & 2 is 2, so this returns true.
            return (flags & 2) > 0;
        }

        public static bool HasBitEight(int flags)
        {
            return (flags & 8) > 0;
        }

        public static bool HasBitFour(int flags)
        {
            return (flags & 4) > 0;
        }

        public static bool HasBitSixteen(int flags)
        {
            return (flags & 16) > 0;
        }
    }
}
