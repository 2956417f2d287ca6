/*
 * Sealed subtype of lj that passes an integer code and message unchanged to the base constructor.
 */
namespace nortedex
{
	internal sealed class CodeMessage : lj
	{
		public CodeMessage(int code, string message) : base(code, message)
		{
		}
	}
}
