/*
 * Holds fixed static string tables of JSON pointers into an errors array and of error values; the
 * private constructor keeps the class from being instantiated.
 */
namespace TwitterConnector
{
    class ErrorPointers
    {
        public static string[] MessagePointers = { "/json/errors/[1]/message" };
        public static string[] CodePointers = { "/json/errors/[1]/code" };
        public static string[] DuplicateCodePointers = { "/json/errors/[1]/code", "/json/errors/[1]/code" };
        public static string[] UnavailableErrorValues = { "88", "SERVICE_UNAVAILABLE" };

        private ErrorPointers()
        {
        }
    }
}
