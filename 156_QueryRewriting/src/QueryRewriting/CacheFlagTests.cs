namespace QueryRewriting
{
    /// <summary>
    /// Each helper tests one bit of a flags value. A result is true only when that bit is set.
    /// </summary>
    internal class CacheFlagTests
    {
        public CacheFlagTests()
        {
        }

        public static bool HasBitTwo(int flags)
        {
            bool result = (flags & 2) > 0;
            return result;
        }

        public static bool HasBitEight(int flags)
        {
            bool result = (flags & 8) > 0;
            return result;
        }

        public static bool HasBitFour(int flags)
        {
            bool result = (flags & 4) > 0;
            return result;
        }

        public static bool HasBitSixteen(int flags)
        {
            bool result = (flags & 16) > 0;
            return result;
        }
    }
}
