/*
 * A sealed subclass that passes its integer code and message unchanged to CodedException.
 */
namespace App.Failures
{
	internal sealed class CodedMessage : CodedException
	{
		public CodedMessage(int code, string message) : base(code, message)
		{
		}
	}
}
