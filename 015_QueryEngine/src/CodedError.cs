/*
 * Carries a numeric code with a message, both passed unchanged to ServiceException.
 */
namespace QueryEngine
{
	internal sealed class CodedError : ServiceException
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
