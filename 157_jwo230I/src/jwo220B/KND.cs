/*
 * Provides one static check that returns false every time, without reading input or state.
 */
using System.Management;

namespace jwo220B
{
    internal static class KND
    {
        public static bool w()
        {
            return false;
        }
    }
}
