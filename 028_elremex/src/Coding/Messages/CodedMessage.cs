/*
 * A sealed message type that passes an integer code and text unchanged to its base constructor.
 */
namespace Coding.Messages
{
	internal sealed class CodedMessage : cg
	{
		public CodedMessage(int code, string message) : base(code, message)
		{
		}
	}
}
