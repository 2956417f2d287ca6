/*
 * Carries an error code and message, handing both unchanged to ErrorBase.
 */
namespace AttributeFormatters
{
	internal class CodedError : ErrorBase
	{
		// Methods
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
