/*
 * Exception carrying a numeric code and message, both handed unchanged to the vWR base
 * constructor.
 */
namespace dho150f
{
	internal class CodedDriverException : vWR
	{
		public CodedDriverException(int code, string message) : base(code, message)
		{
		}
	}
}
