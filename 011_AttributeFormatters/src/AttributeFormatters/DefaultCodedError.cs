/*
 * Builds ErrorBase errors from a code and message, from a message alone, or from nothing, which
 * passes code zero.
 */
namespace AttributeFormatters
{
	internal class DefaultCodedError : ErrorBase
	{
		// Methods
		public DefaultCodedError() : base(0)
		{
		}

		public DefaultCodedError(int code, string message) : base(code, message)
		{
		}

		public DefaultCodedError(string message) : base(message)
		{
		}
	}
}
