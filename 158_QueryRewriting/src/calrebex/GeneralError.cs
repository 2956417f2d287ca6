/*
 * Offers three constructors, each forwarding its arguments to a Cjg base constructor.
 */
namespace calrebex
{
	internal class GeneralError : Cjg
	{
		/// <summary>
		/// Supplies code zero as the only base argument.
		/// </summary>
		public GeneralError(): base(0)
		{
		}

		public GeneralError(int code, string message): base(code, message)
		{
		}

		public GeneralError(string message): base(message)
		{
		}
	}
}
