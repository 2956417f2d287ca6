/*
 * One static method with no input or state that returns false.
 */
namespace rho220r
{
    internal static class Rkv
    {
        public static bool k()
        {
            return false;
        }
    }
}
