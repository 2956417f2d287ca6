/*
 * Provides one static check, I, which unconditionally returns false.
 */
namespace owo220a
{
    internal static class hWW
    {
        public static bool I()
        {
            return false;
        }
    }
}
