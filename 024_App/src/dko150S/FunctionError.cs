/*
 * Error type whose constructors pass a code, a message, or both to OfQ.
 */
using System.Runtime.CompilerServices;
namespace dko150S
{
	internal class FunctionError : OfQ
	{
		/// <summary>
		/// Parameterless form passes code 0 and no message.
		/// </summary>
		public FunctionError() : base(0)
		{
		}

		public FunctionError(int code, string message) : base(code, message)
		{
		}

		public FunctionError(string message) : base(message)
		{
		}
	}
}
