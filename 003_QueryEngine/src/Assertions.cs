/*
 * Holds static assertion helpers; RequireTrue passes its condition to Check with no message.
 */
namespace QueryEngine
{
    internal class Assertions
    {

        public static void RequireTrue(bool condition)
        {
            Check(condition, null);
        }

        public static void Check(bool condition, string message)
        {
            message = "Assertion error " + message == null ? "" : message;
        }

    }
}
