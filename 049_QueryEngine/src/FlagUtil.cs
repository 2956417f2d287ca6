/*
 * Tests whether an int is 0 or 1, and holds four percent-sign string fields.
 */
namespace QueryEngine
{
    internal static class FlagUtil
    {
        public static bool IsBinaryFlag(int value)
        {
            // -2 has every bit set except bit 0, so the mask is zero only for 0 or 1. For example,
            // 1 & -2 = 0 gives true, while 3 & -2 = 2 gives false.
            return (value & -2) == 0;
        }

        public static string PrefixPercent = "%";
        public static string EscapePercent = "%";
        public static string MarkPercent = "%";
        public static string TokenPercent = "%";
    }
}
