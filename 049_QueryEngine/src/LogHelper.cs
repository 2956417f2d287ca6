/*
 * Exposes one static Trace method taking a message, with an empty body.
 */
namespace QueryEngine
{
    internal static class LogHelper
    {
        // Methods
        public static void Trace(string message)
        {
        }
    }
}
