/*
 * Error type whose only constructor forwards a numeric code and message to HYC.
 */
namespace mivavik170g
{
	internal class CodedError : HYC
	{
		public CodedError(int code, string message)
			: base(code, message)
		{
		}
	}
}
