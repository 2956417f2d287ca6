/*
 * Defines an error type built from a code, a message, or both.
 */
namespace rfo220k
{
	class GeneralError : UvR
	{
		/// <summary>
		/// Uses zero as the code when none is given.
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
