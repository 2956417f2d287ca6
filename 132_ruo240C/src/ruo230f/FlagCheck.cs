/*
 * IsSet reports the flag as unset, returning false on every call.
 */
namespace ruo230f
{
    internal static class FlagCheck
    {
        public static bool IsSet()
        {
            return false;
        }
    }
}
