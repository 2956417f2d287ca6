/*
 * Exposes one internal helper, g, which always returns false.
 */
namespace fi240Q
{
    internal static class KYN
    {
        public static bool g() { return false; }
    }
}
