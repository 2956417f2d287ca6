/*
 * A sealed subclass of Boo whose constructor passes an integer code and message unchanged to Boo.
 */
namespace ralriRen
{
	internal sealed class CodedError : Boo
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
