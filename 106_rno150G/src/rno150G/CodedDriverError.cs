/*
 * Error type whose single constructor hands a numeric code and a message straight to the osW base
 * constructor.
 */
namespace rno150G
{
	internal class CodedDriverError : osW
	{
		public CodedDriverError(int code, string message) : base(code, message)
		{
		}
	}
}
