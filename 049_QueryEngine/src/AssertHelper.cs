/*
 * Assertion helpers; the single-argument form forwards to the message overload with a fixed
 * default message.
 */
namespace QueryEngine
{
    internal class AssertHelper
    {
        public static void Assert(bool val)
        {
            Assert(val, "Assertion");
        }

        public static void Assert(bool val, string message)
        {
        }
    }
}
