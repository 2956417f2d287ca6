/*
 * Assertion helpers where the one-argument overload passes a default message to the two-argument
 * overload.
 */
namespace Internal
{
    internal class AssertHelper
    {
        public static void Assert(bool condition) { Assert(condition, "Assertion"); }
        public static void Assert(bool condition, string message)
        {
        }
    }
}
