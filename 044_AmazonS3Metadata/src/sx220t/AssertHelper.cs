/*
 * Assertion helpers that check nothing: q passes its condition to W with a fixed message, and W
 * ignores both arguments, so no condition ever stops execution.
 */
namespace sx220t
{
    internal class AssertHelper
    {
        public static void q(bool condition)
        {
          W(condition, "Assertion");
        }

        public static void W(bool condition, string message)
        {
          
        }
    }
}
