/*
 * Static helper whose only method, m, returns the constant false.
 */
namespace eo230H
{
    internal static class yKi
    {
        public static bool m()
        {
            return false;
        }
    }
}
