/*
 * Error type whose constructors forward a message, a code and message, or just 0 to HYC.
 */
namespace mivavik170g
{
	internal class GeneralError : HYC
	{
		public GeneralError()
			: base(0)
		{
		}

		public GeneralError(string message)
			: base(message)
		{
		}

		public GeneralError(int code, string message)
			: base(code, message)
		{
		}
	}
}
