/*
 * Static string arrays of JSON paths into the first /json/errors element, for its message and
 * code, plus the two values held in U. The private constructor stops instances being made.
 */
using rto200H;
namespace rto200H
{
internal class ErrorPointers
{
		static ErrorPointers()
		{
		}
		private ErrorPointers()
		{
		}
		public static string[] t = {"/json/errors/[1]/message"};
		public static string[] N = {"/json/errors/[1]/code"};
		public static string[] h = {"/json/errors/[1]/code", "/json/errors/[1]/code"};
		public static string[] U = {"88", "SERVICE_UNAVAILABLE"};
}


}
