/*
 * Defines an error type that hands a numeric code and message to its base.
 */
namespace rfo220k
{
	class CodedError : UvR
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
