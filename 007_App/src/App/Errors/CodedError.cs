/*
 * Two error types that only forward a code and a message to ErrorBase; FlexibleError also accepts
 * a message alone.
 */
using System.Web;

namespace App.Errors
{
	internal class CodedError : ErrorBase
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}

	internal class FlexibleError : ErrorBase
	{
		/// <summary>
		/// Passes only code 0 to the base, with no message.
		/// </summary>
		public FlexibleError() : base(0)
		{
		}

		public FlexibleError(int code, string message) : base(code, message)
		{
		}

		public FlexibleError(string message) : base(message)
		{
		}
	}
}
