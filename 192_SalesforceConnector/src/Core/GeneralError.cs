/*
 * Error type offering parameterless, code-and-message, and message-only construction, each
 * forwarding to the base.
 */
namespace Core
{
	internal class GeneralError : qSG
	{
		/// <summary>
		/// Supplies zero as the base argument when nothing is given.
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
