/*
 * Error type built only from a numeric code and a message, both handed unchanged to cOh.
 */
namespace dno150L
{
    internal class CodedError : cOh
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
