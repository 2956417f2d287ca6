/*
 * Error type whose three constructors each forward their arguments to cOh, so it can be built with
 * nothing, a message, or a code and message.
 */
namespace dno150L
{
	internal class DetailedError : cOh
	{
		/// <summary>
		/// With no arguments, cOh receives the code 0.
		/// </summary>
		public DetailedError() : base(0)
		{
		}
		public DetailedError(string message) : base(message)
		{
		}
		public DetailedError(int code, string message) : base(code, message)
		{
		}
	}
}
