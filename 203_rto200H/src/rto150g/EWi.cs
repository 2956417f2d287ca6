/*
 * Two error types that hand a numeric code, a message, or both to the EWi base.
 */
namespace rto150g
{
	internal class CodedError : EWi
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
	internal class GeneralError : EWi
	{
		/// <summary>
		/// Passes code 0 alone, with no message.
		/// </summary>
		public GeneralError() : base(0)
		{
		}
		public GeneralError(int code, string message) : base(code, message)
		{
		}
		public GeneralError(string message) : base(message)
		{
		}
	}
}
