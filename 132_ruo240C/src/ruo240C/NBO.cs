/*
 * Supplies one static check, E, which always returns false.
 */
namespace ruo240C
{
    static class NBO
    {
        public static bool E()
        {
            return false;
        }

    }
}
